/*
 * Plain data classes for stages and their nodes; a stage holds its nodes in a list, and each node
 * carries its stage's index number and name as strings.
 */
using System.Collections.Generic;
using LorveRel.Data;
using LorveRel;

namespace LorveRel.Model
{
    public class RehearsalNode
    {
        public string IndexNo { get; set; }
        public string Title { get; set; }
        public string SecondTitle { get; set; }
        public string Url { get; set; }
        public string FileType { get; set; }
        public string StageIndexNo { get; set; }
        public string StageName { get; set; }
    }

    public class RehearsalStage
    {
        public string IndexNo { get; set; }
        public string Title { get; set; }
        public string SecondTitle { get; set; }
        /// <summary>
        /// The class never creates this list, so it is null until a caller assigns one.
        /// </summary>
        public List<RehearsalNode> RehearsalNodes { get; set; }
    }
}
