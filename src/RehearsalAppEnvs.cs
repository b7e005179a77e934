/*
 * Reads and edits an XML file of rehearsal stages. Each stage is a RehearsalStage element under
 * the RehearsalData root, with IndexNo and Title attributes and RehearsalNode children that carry
 * IndexNo, Title, SecondTitle, Url and FileType. Every method loads the file at pcPath afresh, and
 * the editing methods save the whole document back to the same path, so no state is kept between
 * calls. GetRehearsalStages turns the XML into objects, and the table and lookup methods build on
 * its result. Stages are matched by IndexNo through XPath, and a node by its stage's IndexNo plus
 * its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using LorveRel.Model;
using System.Data;
using System.ComponentModel;

namespace LorveRel
{
    /// <summary>
    /// Every member is static and the class holds no fields, so any method can be called at any
    /// time with just a file path.
    /// </summary>
    public class RehearsalAppEnvs
    {
        /// <summary>
        /// Returns every stage element in document order, or null when there are none; load and
        /// parse errors are thrown to the caller.
        /// </summary>
        public static XmlNodeList GetRehearsalStageNodes(string pcPath)
        {
            XmlDocument xDoc = new XmlDocument();
            // With XmlResolver set to null, the loader does not fetch external DTDs or entities;
            // every method here sets it before Load.
            xDoc.XmlResolver = null;
            xDoc.Load(pcPath);

            // The path is absolute, so only a root element named RehearsalData is searched.
            var nodes = xDoc.DocumentElement?.SelectNodes("/RehearsalData/RehearsalStage");
            if (nodes == null || nodes.Count == 0) return null;
            return nodes;
        }

        /// <summary>
        /// Returns the first stage whose IndexNo equals pcNodeIndexNo, or null; the value sits
        /// inside single quotes in the XPath, so it is compared as text.
        /// </summary>
        public static XmlNode GetRehearsalStageNode(string pcNodeIndexNo, string pcPath)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.Load(pcPath);
            return xDoc.DocumentElement?.SelectSingleNode($"/RehearsalData/RehearsalStage[@IndexNo='{pcNodeIndexNo}']");
        }

        /// <summary>
        /// Builds the whole object tree, one RehearsalStage per stage element and one RehearsalNode
        /// per child, in document order. When there are no stages, or when any step throws, the
        /// exception is logged and null is returned.
        /// </summary>
        public static List<RehearsalStage> GetRehearsalStages(string pcPath)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            try
            {
                xDoc.Load(pcPath);

                var nodes = xDoc.DocumentElement?.SelectNodes("/RehearsalData/RehearsalStage");
                if (nodes == null || nodes.Count == 0) return null;
                List<RehearsalStage> list = new List<RehearsalStage>();
                foreach (XmlNode node in nodes)
                {
                    RehearsalStage stage = new RehearsalStage();
                    // If an element has attributes but lacks one of these, the indexer yields null
                    // and reading Value throws, so one incomplete element makes the whole call
                    // return null.
                    stage.IndexNo = node.Attributes ?["IndexNo"].Value;
                    stage.Title = node.Attributes ?["Title"].Value;
                    var subNodes = node.ChildNodes;
                    List<RehearsalNode> nodeList = new List<RehearsalNode>();
                    // Every child node becomes a RehearsalNode whatever its element name, and each
                    // one is stamped with its stage's IndexNo and Title.
                    foreach (XmlNode subNode in subNodes)
                    {
                        RehearsalNode rehearsalNode = new RehearsalNode();
                        rehearsalNode.IndexNo = subNode.Attributes ?["IndexNo"].Value;
                        rehearsalNode.Title = subNode.Attributes ?["Title"].Value;
                        rehearsalNode.SecondTitle = subNode.Attributes ?["SecondTitle"].Value;
                        rehearsalNode.Url = subNode.Attributes ?["Url"].Value;
                        rehearsalNode.StageIndexNo = stage.IndexNo;
                        rehearsalNode.StageName = stage.Title;
                        rehearsalNode.FileType = subNode.Attributes ?["FileType"].Value;
                        nodeList.Add(rehearsalNode);
                    }

                    stage.RehearsalNodes = nodeList;
                    list.Add(stage);
                }

                return list;
            }
            catch (Exception ex)
            {
                SonicLog.LogException(ex);
                return null;
            }
        }
        public static RehearsalStage GetRehearsalStage(string pcIndexNo, string pcPath)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            // Unlike GetRehearsalStages, this method lets load errors escape and leaves StageName
            // unset, taking StageIndexNo from pcIndexNo instead.
            xDoc.Load(pcPath);
            var node = xDoc.DocumentElement?.SelectSingleNode($"/RehearsalData/RehearsalStage[@IndexNo='{pcIndexNo}']");
            if (node == null) return null;
            RehearsalStage stage = new RehearsalStage();
            stage.IndexNo = node.Attributes ?["IndexNo"].Value;
            stage.Title = node.Attributes ?["Title"].Value;
            var subNodes = node.ChildNodes;
            List<RehearsalNode> nodeList = new List<RehearsalNode>();
            foreach (XmlNode subNode in subNodes)
            {
                RehearsalNode rehearsalNode = new RehearsalNode();
                rehearsalNode.IndexNo = subNode.Attributes ?["IndexNo"].Value;
                rehearsalNode.Title = subNode.Attributes ?["Title"].Value;
                rehearsalNode.SecondTitle = subNode.Attributes ?["SecondTitle"].Value;
                rehearsalNode.Url = subNode.Attributes ?["Url"].Value;
                rehearsalNode.StageIndexNo = pcIndexNo;
                rehearsalNode.FileType = subNode.Attributes ?["FileType"].Value;
                nodeList.Add(rehearsalNode);
            }

            stage.RehearsalNodes = nodeList;

            return stage;
        }

        public static DataTable GetRehearsalStageDt(string pcPath)
        {
            // A null from GetRehearsalStages (no stages, or a failed load) gives an empty table.
            // The order compares strings, so "10" sorts before "2".
            var stages = (GetRehearsalStages(pcPath) ?? new List<RehearsalStage>()).OrderBy(i => i.IndexNo).ToList();
            DataTable dt = new DataTable();
            dt.Columns.Add("IndexNo");
            dt.Columns.Add("Title");
            foreach (var stage in stages)
            {
                var newRow = dt.Rows.Add();
                newRow["IndexNo"] = stage.IndexNo;
                newRow["Title"] = stage.Title;
            }

            return dt;
        }

        public static List<RehearsalNode> GetRehearsalStageNodeObjs(string pcPath)
        {
            // Nodes are flattened stage by stage in the text order of stage IndexNo and keep
            // document order within each stage; a failed load gives an empty list.
            var stages = (GetRehearsalStages(pcPath) ?? new List<RehearsalStage>()).OrderBy(i => i.IndexNo).ToList();
            List<RehearsalNode> nodes = new List<RehearsalNode>();
            foreach (var stage in stages)
            {
                nodes.AddRange(stage.RehearsalNodes);
            }

            return nodes;
        }

        public static DataTable GetRehearsalStageNodeDt(string pcPath)
        {
            var stages = (GetRehearsalStages(pcPath) ?? new List<RehearsalStage>()).OrderBy(i => i.IndexNo).ToList();
            List<RehearsalNode> nodes = new List<RehearsalNode>();
            foreach (var stage in stages)
            {
                nodes.AddRange(stage.RehearsalNodes);
            }

            // Columns added without a type hold strings, and one row is added per node, in the
            // same order GetRehearsalStageNodeObjs produces.
            DataTable dt = new DataTable();
            dt.Columns.Add("IndexNo");
            dt.Columns.Add("Title");
            dt.Columns.Add("SecondTitle");
            dt.Columns.Add("StageIndexNo");
            dt.Columns.Add("StageName");
            dt.Columns.Add("Url");
            dt.Columns.Add("FileType");
            foreach (var node in nodes)
            {
                var newRow = dt.Rows.Add();
                newRow["IndexNo"] = node.IndexNo;
                newRow["Title"] = node.Title;
                newRow["SecondTitle"] = node.SecondTitle;
                newRow["Url"] = node.Url;
                newRow["StageIndexNo"] = node.StageIndexNo;
                newRow["StageName"] = node.StageName;
                newRow["FileType"] = node.FileType;
            }

            return dt;
        }

        public static RehearsalNode GetRehearsalStageNodeObj(string pcStageNodeIndexNo, string pcPath)
        {
            RehearsalNode node = null;
            // Stages are searched by node IndexNo alone, and the loops do not stop at a match. If
            // two stages hold the same node IndexNo, the last one in document order is returned;
            // the result is null when nothing matches or the load fails.
            var stages = GetRehearsalStages(pcPath);
            if (stages != null && stages.Count > 0)
            {
                foreach (var rehearsalStage in stages)
                {
                    foreach (var rehearsalNode in rehearsalStage.RehearsalNodes)
                    {
                        if (rehearsalNode.IndexNo == pcStageNodeIndexNo)
                        {
                            node = rehearsalNode;
                        }
                    }
                }
            }

            return node;
        }

        public static bool UpdateRehearsalStage(RehearsalStage poStage, string pcPath)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            try
            {
                xDoc.Load(pcPath);
                var subNode =
                    xDoc.DocumentElement?.SelectSingleNode(
                        $"/RehearsalData/RehearsalStage[@IndexNo='{poStage.IndexNo}']");
                // The stage is found by poStage.IndexNo, so writing IndexNo back leaves it
                // unchanged and only Title can really change; a missing stage or attribute returns
                // false without saving.
                if (subNode?.Attributes?["IndexNo"] == null || subNode.Attributes["Title"] == null)
                {
                    return false;
                }

                subNode.Attributes["IndexNo"].Value = poStage.IndexNo;
                subNode.Attributes["Title"].Value = poStage.Title;
                // Save rewrites the whole file at pcPath with the edited document.
                xDoc.Save(pcPath);
                return true;
            }
            catch (Exception ex)
            {
                SonicLog.LogException(ex);
                return false;
            }
        }

        public static bool AddRehearsalStage(RehearsalStage poStage, string pcPath)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            try
            {
                xDoc.Load(pcPath);
                XmlNode root = xDoc.DocumentElement?.SelectSingleNode("/RehearsalData");
                // No check is made for an existing IndexNo, so duplicate stages can be added; the
                // new stage has no children and follows the last existing child of the root.
                XmlElement stageLine = xDoc.CreateElement("RehearsalStage");
                stageLine.SetAttribute("IndexNo", poStage.IndexNo);
                stageLine.SetAttribute("Title", poStage.Title);
                // When the root is not RehearsalData, root is null and nothing is appended, yet
                // the file is still saved and true is returned.
                root?.AppendChild(stageLine);
                xDoc.Save(pcPath);
                return true;
            }
            catch (Exception ex)
            {
                SonicLog.LogException(ex);
                return false;
            }
        }

        public static bool DelRehearsalStage(RehearsalStage poStage, string pcPath)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            try
            {
                xDoc.Load(pcPath);
                XmlNode subNode =
                    xDoc.DocumentElement?.SelectSingleNode(
                        $"/RehearsalData/RehearsalStage[@IndexNo='{poStage.IndexNo}']");
                // Only the first matching stage is removed, and its RehearsalNode children go with
                // it; when none matches, the unchanged file is saved and true is returned.
                if (subNode != null)
                {
                    subNode.ParentNode?.RemoveChild(subNode);
                }

                xDoc.Save(pcPath);
                return true;
            }
            catch (Exception ex)
            {
                SonicLog.LogException(ex);
                return false;
            }
        }

        public static bool UpdateRehearsalStageNode(RehearsalNode poStageNode, string pcPath)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            try
            {
                xDoc.Load(pcPath);
                var subNode =
                    xDoc.DocumentElement?.SelectSingleNode(
                        $"/RehearsalData/RehearsalStage[@IndexNo='{poStageNode.StageIndexNo}']/RehearsalNode[@IndexNo='{poStageNode.IndexNo}']");
                // The node is looked up under the stage named by StageIndexNo, so this method
                // cannot move a node to another stage; all five attributes must already exist, or
                // false is returned without saving.
                if (subNode?.Attributes?["IndexNo"] == null || subNode.Attributes["Title"] == null ||
                    subNode.Attributes["SecondTitle"] == null || subNode.Attributes["Url"] == null ||
                    subNode.Attributes["FileType"] == null)
                {
                    return false;
                }

                subNode.Attributes["IndexNo"].Value = poStageNode.IndexNo;
                subNode.Attributes["Title"].Value = poStageNode.Title;
                subNode.Attributes["SecondTitle"].Value = poStageNode.SecondTitle;
                subNode.Attributes["Url"].Value = poStageNode.Url;
                subNode.Attributes["FileType"].Value = poStageNode.FileType;
                xDoc.Save(pcPath);
                return true;
            }
            catch (Exception ex)
            {
                SonicLog.LogException(ex);
                return false;
            }
        }

        public static bool AddRehearsalStageNode(RehearsalNode poNode, string pcPath)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            try
            {
                xDoc.Load(pcPath);
                var stageNode =
                    xDoc.DocumentElement?.SelectSingleNode(
                        $"/RehearsalData/RehearsalStage[@IndexNo='{poNode.StageIndexNo}']");
                // The new node goes after the stage's existing children, and no check is made for
                // a node with the same IndexNo.
                XmlElement subLine = xDoc.CreateElement("RehearsalNode");
                subLine.SetAttribute("IndexNo", poNode.IndexNo);
                subLine.SetAttribute("Title", poNode.Title);
                subLine.SetAttribute("SecondTitle", poNode.SecondTitle);
                subLine.SetAttribute("Url", poNode.Url);
                subLine.SetAttribute("FileType", poNode.FileType);
                // When the stage is not found, nothing is saved and false is returned.
                if (stageNode == null) return false;
                stageNode.AppendChild(subLine);
                xDoc.Save(pcPath);
                return true;
            }
            catch (Exception ex)
            {
                SonicLog.LogException(ex);
                return false;
            }
        }
        public static bool DelRehearsalNode(RehearsalNode poNode, string pcPath)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            try
            {
                xDoc.Load(pcPath);
                // Only the first node that matches both IndexNo values is removed; when nothing
                // matches, the file is still saved and true is returned.
                XmlNode subNode = xDoc.DocumentElement?.SelectSingleNode($"/RehearsalData/RehearsalStage[@IndexNo='{poNode.StageIndexNo}']/RehearsalNode[@IndexNo='{poNode.IndexNo}']");
                if (subNode != null)
                {
                    subNode.ParentNode?.RemoveChild(subNode);
                }

                xDoc.Save(pcPath);
                return true;
            }
            catch (Exception ex)
            {
                SonicLog.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Makes one column per public property of T, named and typed after it, in the order
        /// TypeDescriptor reports; an empty list gives the columns with no rows.
        /// </summary>
        public static DataTable ToDataTable<T>(IList<T> data)
        {
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(typeof(T));
            DataTable dTable = new DataTable();
            for (int i = 0; i < properties.Count; i++)
            {
                PropertyDescriptor property = properties[i];
                dTable.Columns.Add(property.Name, property.PropertyType);
            }

            // values is reused for every item, and Rows.Add copies the values into the new row, so
            // later items do not overwrite earlier rows.
            object[] values = new object[properties.Count];
            foreach (T item in data)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = properties[i].GetValue(item);
                }

                dTable.Rows.Add(values);
            }

            return dTable;
        }
    }
}
