/*
 * Holds XML as an in-memory tree of snXmlNode elements, each with a name, a text value, a child
 * list, and an optional comment and declaration. ParseGenericXml reads XML text with
 * XmlTextReader, tracks the latest element at each depth to attach children and text, and returns
 * the root. Lookup methods then find direct children by name through UtilStr.UAndT, or descendants
 * level by level, and SetChildValue edits or adds children. ToXmlString and ToAllXmlString write
 * the tree back as indented text, the latter with comments and the declaration. Node identity
 * comes from a GUID made in the constructor, which Equals, GetHashCode and list lookups rely on.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;

namespace LorveRel
{
    [Serializable()]
    public class snXmlNode : ICloneable
    {
        #region 字段

        /// <summary>
        /// Stays -1 for nodes built in code. ParseGenericXml sets it to the reader depth, which is
        /// 0 for the root.
        /// </summary>
        private int _Depth;
        /// <summary>
        /// A new GUID string per instance. GetHashCode and Equals use only this, so two nodes with
        /// the same name and value are still different nodes.
        /// </summary>
        private string _Id;
        private string _Name;
        private List<snXmlNode> _Nodes;

        private string _Value;
        private object _Tag;
        #endregion

        #region 构造函数
        public snXmlNode(string pcName, string pcValue)
        {
            _Depth = -1;
            _Nodes = new List<snXmlNode>();
            _Name = pcName;
            // Values are kept decoded. Text passed in goes through Utils.FormatXMLToCode, and the
            // writers encode it again on output. The Value setter does not decode.
            _Value = Utils.FormatXMLToCode(pcValue);
            _Id = Guid.NewGuid().ToString();
            _NodeType = XmlNodeType.Element;
        }
        #endregion

        #region Tag
        /// <summary>
        /// 标签单元扩展属性
        /// </summary>
        public object Tag
        {
            get { return _Tag; }
            set { _Tag = value; }
        }

        #endregion

        #region NodeType单元属性
        private XmlNodeType _NodeType = XmlNodeType.Element;
        private XmlNodeType NodeType
        {
            get { return _NodeType; }
            set { _NodeType = value; }
        }

        #endregion

        #region XmlDeclaration单元属性
        private string _XmlDeclaration = "";
        public string XmlDeclaration
        {
            get { return _XmlDeclaration; }
            set { _XmlDeclaration = value; }
        }
        #endregion
        #region Comment单元属性
        private string _Comment = "";
        public string Comment
        {
            get { return _Comment; }
            set { _Comment = value; }
        }
        #endregion

        #region 公共方法
        public void AddChild(snXmlNode poNode)
        {
            // Adds with no duplicate check, so the same node can appear twice, unlike with
            // AddNewChild.
            _Nodes.Add(poNode);
        }
        public bool Contains(snXmlNode poNode)
        {
            return _Nodes.Contains(poNode);
        }
        /// <summary>
        /// 有重复节点则不添加
        /// </summary>
        public bool AddNewChild(snXmlNode poNode)
        {
            bool rtnResult = false;

            // Contains uses Equals, so a duplicate here means the same Id, not the same name or
            // value.
            if (!this.Contains(poNode))
            {
                _Nodes.Add(poNode);
                rtnResult = true;
            }

            return rtnResult;
        }
        public bool DeleteChild(snXmlNode poNode)
        {
            bool rtnResult = false;
            if (_Nodes.Contains(poNode))
            {
                rtnResult = _Nodes.Remove(poNode);
            }
            return rtnResult;
        }
        public override bool Equals(object obj)
        {
            // Equal when the hash codes match, which for another snXmlNode means its Id string
            // hashes the same. Objects of other types are compared through their own hash code.
            return (obj != null && this.GetHashCode() == obj.GetHashCode());
        }
        public bool NameEqual(string pcName)
        {
            return (UtilStr.UAndT(_Name) == UtilStr.UAndT(pcName));
        }
        /// <summary>
        /// 返回子节点内容,调用该方法会强制去除两端的空格
        /// </summary>
        /// <param name="pcNodeName">子节点名称</param>
        /// <returns>子节点内容</returns>
        public snXmlNode GetChildNode(string pcNodeName)
        {
            string message = "";
            // The message is discarded and plMandatory is false, so a missing child just yields
            // null.
            return GetChildNode(pcNodeName, ref message, false);
        }
        /// <summary>
        /// 返回子节点内容,调用该方法会强制去除两端的空格
        /// </summary>
        /// <param name="pcNodeName">子节点名称</param>
        /// <param name="pcMessage">为引用参数，错误信息</param>
        ///  <param name="plMandatory">是否为必须的属性，若是则返回错误提示</param>
        /// <returns>子节点内容</returns>
        public snXmlNode GetChildNode(string pcNodeName, ref string pcMessage, bool plMandatory)
        {
            snXmlNode loResult = null;
            // Returns the first direct child, in list order, whose name matches after
            // UtilStr.UAndT. Grandchildren are not searched.
            foreach (snXmlNode xmlnode in _Nodes)
            {
                if (UtilStr.UAndT(xmlnode.Name) == UtilStr.UAndT(pcNodeName))
                {
                    loResult = xmlnode;
                    break;
                }
            }

            if ((loResult == null) & plMandatory)
            {
                // With message "" and a missing child Code, the message becomes "Code"; a second
                // miss for Name makes it "Code\r\nName".
                pcMessage = pcMessage + (pcMessage == "" ? "" : "\r\n") + pcNodeName;
            }
            return loResult;
        }
        /// <summary>
        /// 返回子孙节点(后代节点)
        /// </summary>
        /// <param name="pcDepNodeName">节点名称</param>
        /// <returns>子孙节点(后代节点)</returns>
        public snXmlNode GetDepChildNode(string pcDepNodeName)
        {
            // Searches from this node's children downward; this node's own name is never matched.
            return GetDepChildNode(this.Nodes, pcDepNodeName);
        }
        /// <summary>
        /// 返回子节点的值,会去除两端的空格
        /// </summary>
        /// <param name="pcNodeName">子节点名称</param>
        /// <returns>子节点的值,无此节点时返回空字符串</returns>
        public string GetChildValue(string pcNodeName)
        {
            string rtnResult = "";
            snXmlNode loNode = GetChildNode(pcNodeName);
            if (loNode != null)
            {
                // Trimmed only on read. The stored Value keeps its spaces.
                rtnResult = loNode.Value.Trim();
            }
            return rtnResult;
        }
        /// <summary>
        /// 设置子节点的值,无此节点时新增
        /// </summary>
        public void SetChildValue(string pcNodeName, string pcValue)
        {
            SetChildValue(pcNodeName, pcValue, true);
        }
        /// <summary>
        /// 设置子节点的值
        /// </summary>
        /// <param name="pcNodeName">子节点名称</param>
        /// <param name="pcValue">子节点的值</param>
        /// <param name="pbAddNewIfNull">无此节点时是否新增</param>
        public void SetChildValue(string pcNodeName, string pcValue, bool pbAddNewIfNull)
        {
            snXmlNode loNode = GetChildNode(pcNodeName);
            if (loNode == null)
            {
                if (pbAddNewIfNull)
                {
                    // A new child gets pcValue through the constructor and so is decoded with
                    // FormatXMLToCode. An existing child takes the value unchanged through the
                    // Value setter.
                    loNode = new snXmlNode(pcNodeName, pcValue);
                    AddChild(loNode);
                }
            }
            else
            {
                loNode.Value = pcValue;
            }
        }
        #endregion

        #region 接口中的公共方法
        public object Clone()
        {
            // The value is already decoded, so it is copied as it is, with the comment and declaration.
            snXmlNode clone = new snXmlNode(this.Name, "");
            clone.Value = this.Value;
            clone._Comment = this._Comment;
            clone._XmlDeclaration = this._XmlDeclaration;
            foreach (snXmlNode item in this.Nodes)
            {
                // Children are cloned recursively, so the copy shares no nodes with the source.
                // Each copy has a fresh Id and so is not Equal to its source, and Depth and Tag
                // are not copied.
                clone.AddChild((snXmlNode)item.Clone());
            }
            return clone;
        }
        #endregion

        #region 重载方法
        public override int GetHashCode()
        {
            return _Id.GetHashCode();
        }
        /// <summary>
        /// 返回Xml Node的String结果，只包含Name=Value结构
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string rtnResult = this.Name;
            // A node named Port with Value 80 gives Port=80. An empty value gives just Port.
            if (this.Value != "")
            {
                rtnResult = rtnResult + "=" + this.Value;
            }
            return rtnResult;
        }
        /// <summary>
        /// 只返回Xml 格式，不包含Comment，XmlDeclaration
        /// 用于返回业务属性的XML格式数据
        /// <item>ResetPath</item>
        /// <item>DayDir</item>
        /// <item>StartWith</item>
        /// <item>Content</item>
        /// </summary>
        /// <returns>只返回Xml 格式字符串数据</returns>
        public string ToXmlString()
        {
            return ToXmlString(0);
        }
        private string ToXmlString(int piDepth)
        {
            // A leaf is written on one line with its value encoded by FormatCodeToXML. A node with
            // children writes no value of its own, only its children, each one level deeper.
            if (this.Nodes.Count == 0)
            {
                return string.Format("{2}<{0}>{1}</{0}>",
                        this.Name, Utils.FormatCodeToXML(this.Value),
                        UtilStr.Replicate("  ", piDepth));

            }
            string template = "{2}<{0}>\r\n{1}\r\n{2}</{0}>";
            string childs = "";
            foreach (snXmlNode item in this.Nodes)
            {
                // Children are joined with \r\n. For example, root holding one leaf a with value 1
                // gives <root>, then the indented <a>1</a>, then </root>, on separate lines.
                childs = childs + (childs == "" ? "" : "\r\n") + item.ToXmlString(piDepth + 1);
            }
            return string.Format(template, this.Name, childs,
                    UtilStr.Replicate("  ", piDepth));
        }
        /// <summary>
        /// 返回包含Comment、XmlDeclaration在内的xml格式字符串数据。
        /// </summary>
        /// <returns></returns>
        public string ToAllXmlString()
        {
            string rtnResult = ToAllXmlString(0);
            // The declaration is added only by this top-level call. Declarations on nested nodes
            // are not written.
            if (_XmlDeclaration.Trim().Length > 0)
            {
                rtnResult = _XmlDeclaration + "\r\n" + rtnResult;
            }
            return rtnResult;
        }
        /// <summary>
        /// 返回包含Comment在内的xml格式字符串数据。.
        /// 重载后若要增加<!--\r\n与-->
        /// 则自不同深度所组合在内容出现几率很大
        /// </summary>
        /// <returns></returns>
        private string ToAllXmlString(int piDepth)
        {
            string rtnResult = "";
            if (this.Nodes.Count == 0)
            {
                rtnResult = string.Format("{2}<{0}>{1}</{0}>",
                        this.Name, Utils.FormatCodeToXML(this.Value),
                        UtilStr.Replicate("  ", piDepth));

            }
            else
            {
                string template = "{2}<{0}>\r\n{1}\r\n{2}</{0}>";
                string childs = "";
                foreach (snXmlNode item in this.Nodes)
                {
                    childs = childs + (childs == "" ? "" : "\r\n")
                        + item.ToAllXmlString(piDepth + 1);
                }
                rtnResult = string.Format(template, this.Name, childs,
                        UtilStr.Replicate("  ", piDepth));
            }

            // The comment goes on its own line above the element, indented to the element's depth.
            // At the root it ends up below any declaration added by the public overload.
            if (_Comment.Trim().Length > 0)
            {
                rtnResult = UtilStr.Replicate("  ", piDepth) + _Comment + "\r\n" + rtnResult;
            }

            return rtnResult;
        }
        #endregion

        #region 属性
        /// <summary>
        /// 该属性在树状菜单用于确定父级菜单的
        /// </summary>
        public int Depth
        {
            get { return _Depth; }
            set { _Depth = value; }
        }

        /// <summary>
        /// 节点名称
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        /// <summary>
        /// 子节点集合
        /// </summary>
        public List<snXmlNode> Nodes
        {
            // Returns the live list, so callers can change the children directly without going
            // through AddChild or DeleteChild.
            get { return _Nodes; }
        }
        public string Value
        {
            get { return _Value; }
            set { _Value = value; }
        }
        #endregion

        /// <summary>
        /// 采用自写的方法分析Xml,使用Dataset中的方法读写Xml时,在windows2003的.net2.0环境下程序效率低下(占用CPU达70%左右).
        /// </summary>
        /// <param name="pcGenericXml"></param>
        /// <returns></returns>
        public static snXmlNode ParseGenericXml(string pcGenericXml)
        {
            snXmlNode rtnResult = null;

            XmlTextReader xReader = new XmlTextReader(new StringReader(pcGenericXml));
            // With no resolver, the reader fetches no external resources such as DTDs or entities.
            xReader.XmlResolver = null;
            // Maps each depth to the most recent element seen there. Since elements arrive in
            // document order, the entry one level up is always the open parent of a newly read
            // element.
            System.Collections.Hashtable htbl = new System.Collections.Hashtable();
            // A comment waits here until the next element starts and is then attached to it. A
            // later comment before the same element replaces an earlier one, and a comment after
            // the last element is attached to nothing.
            string lcComment = "";
            string lcXmlDeclaration = "";
            try
            {
                while (xReader.Read())
                {
                    if (xReader.NodeType == XmlNodeType.Element)
                    {
                        snXmlNode _snXmlNode = new snXmlNode(xReader.Name, "");
                        if (lcComment.Trim().Length > 0)
                        {
                            _snXmlNode._Comment = lcComment;
                            lcComment = "";
                        }
                        _snXmlNode.Depth = xReader.Depth;

                        // Hashtable.Add throws on an existing key, so a depth seen before is
                        // overwritten through the indexer instead.
                        if (htbl[xReader.Depth] == null)
                        {
                            htbl.Add(xReader.Depth, _snXmlNode);

                        }
                        else
                        {
                            htbl[xReader.Depth] = _snXmlNode;

                        }
                        // Depth 0 is the root and becomes the result. Deeper elements join the
                        // parent recorded one level up.
                        if (xReader.Depth > 0)
                        {
                            ((snXmlNode)htbl[xReader.Depth - 1]).AddChild(_snXmlNode);
                        }
                        else
                        {
                            rtnResult = _snXmlNode;
                        }

                    }
                    if (xReader.NodeType == XmlNodeType.XmlDeclaration)
                    {
                        // Rebuilt as <?name value?> and placed on the root only after reading
                        // ends.
                        lcXmlDeclaration = "<?" + xReader.Name + " " + xReader.Value + "?>";
                    }
                    if (xReader.NodeType == XmlNodeType.Comment)
                    {
                        lcComment = "<!--" + xReader.Value + "-->";
                    }
                    // A text node sits one level below its element, so Depth - 1 finds the owner,
                    // and its value is decoded as in the constructor. Whitespace between tags
                    // comes as Whitespace nodes and is not stored.
                    if (xReader.NodeType == XmlNodeType.Text)
                    {
                        ((snXmlNode)htbl[xReader.Depth - 1]).Value= Utils.FormatXMLToCode(xReader.Value);
                    }
                }
                if (rtnResult != null)
                {
                    rtnResult._XmlDeclaration = lcXmlDeclaration;
                }
            }
            catch (System.Exception ex)
            {
                // Any read failure, including malformed XML, is rethrown as a plain Exception with
                // the same message and the original as the inner exception. The partly built tree
                // is not returned.
                throw new Exception(ex.Message, ex);

            }
            // Null when no element was read.
            return rtnResult;

        }
        /// <summary>
        /// 返回子节点内容,调用该方法会强制去除两端的空格
        /// </summary>
        /// <param name="poListNode">子节点集合</param>
        /// <param name="pcDepNodeName">子孙节点(后代节点)名称</param>
        /// <returns>子孙节点(后代节点)</returns>
        public static snXmlNode GetDepChildNode(List<snXmlNode> poListNode, string pcDepNodeName)
        {
            snXmlNode loResult = null;
            if (poListNode != null && poListNode.Count > 0)
            {
                // Collects the children of every non-matching node on this level, so the next call
                // searches one level deeper. The shallowest match wins, and within a level the
                // first one in list order wins.
                List<snXmlNode> nesNodes = new List<snXmlNode>();
                foreach (snXmlNode poNode in poListNode)
                {
                    if (poNode != null)
                    {
                        if (UtilStr.UAndT(poNode.Name) == UtilStr.UAndT(pcDepNodeName))
                        {
                            loResult = (poNode);
                            // After a match, the rest of this level is skipped, since its children
                            // are no longer needed.
                            break;
                        }
                        else
                        {
                            foreach (snXmlNode item in poNode.Nodes)
                            {
                                nesNodes.Add(item);
                            }
                        }
                    }
                }
                if (loResult == null && nesNodes.Count > 0)
                {
                    // For example, list [A, B] where B holds C: searching for C checks A and B,
                    // gathers B's child C, and the recursive call returns C. A null or empty list
                    // returns null.
                    loResult = GetDepChildNode(nesNodes, pcDepNodeName);
                }
            }

            return loResult;
        }
    }
}
