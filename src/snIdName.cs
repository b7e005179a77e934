/*
 * Pairs an id with a name for display: ToString shows the name, while equality and hashing use
 * only the id after it passes through UtilStr.UAndT. Two items with the same id and different
 * names therefore count as equal. Equals also accepts a plain string and matches it against the
 * id. FullString writes "id:name" and FromFullString reads that form back. Each item can hold
 * child items in Nodes and any object in Tag.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using LorveRel.Interfaces;

namespace LorveRel
{
    /// <summary>
    /// 用来显示在界面上的
    /// </summary>
    [Serializable]
    public class snIdName : INpId
    {

        private object _Tag;
        public object Tag
        {
            get { return _Tag; }
            set { _Tag = value; }
        }
        /// <summary>
        /// Converts both values with UtilStr.StrFromObj and hands them to the string constructor.
        /// </summary>
        public snIdName(object poID, object poName)
            : this(UtilStr.StrFromObj(poID), UtilStr.StrFromObj(poName))
        {
        }
        private String _ID;
        private String _Name;

        /// <summary>
        /// Starts empty and is returned as is by Nodes, so callers add and remove children on this
        /// list directly.
        /// </summary>
        private List<snIdName> _Nodes = new List<snIdName>();

        public snIdName(String pcID, String pcName)
        {
            _ID = pcID;
            _Name = pcName;
        }

        public override bool Equals(object poSource)
        {
            bool lbResult = false;
            // Another snIdName matches on its id alone; names are not compared.
            if (poSource is snIdName) {
                return UtilStr.UAndT(((snIdName)poSource).Id) == UtilStr.UAndT(this.Id);
            }
            if (poSource is String) {
                lbResult = UtilStr.UAndT(poSource.ToString()) == UtilStr.UAndT(this.Id);
            }
            // Any other type, including null, gives false.
            return lbResult;
        }

        public static snIdName FromFullString(String pcString)
        {
            snIdName loResult = new snIdName("","");
            // For example, "7:Pump" gives Id "7" and Name "Pump". "7" alone gives Id "7" and
            // leaves Name empty. In "7:Pump:B" only the first two parts are used.
            String[] loSplits = pcString.Split(new char[] { ':' });
            if (loSplits != null) { 
                if(loSplits.Length>0)loResult.Id = loSplits.GetValue(0).ToString();
                if(loSplits.Length>1)loResult.Name = loSplits.GetValue(1).ToString();
            }
            return loResult;
        }

        public override int GetHashCode()
        {
            // Hashed as Equals compares it, after UtilStr.UAndT, so equal items hash alike.
            return UtilStr.UAndT(this.Id).GetHashCode();
        }
        public override string ToString()
        {
            // Shows only the name, which is null if the item was constructed with a null name.
            return _Name;
        }

        #region 节点
        /// <summary>
        /// 子节点列表
        /// </summary>
        public IList<snIdName> Nodes
        {
            get
            {
                return _Nodes;
            }
        }
        #endregion
        #region FullString
        [Browsable(false)]
        public String FullString
        {
            get
            {
                return this.Id + ":" + this.Name;
            }
        }
        #endregion


        [Browsable(false)]
        public String Id
        {
            set
            {
                _ID = value;
            }
            get
            {
                return _ID;
            }
        }

        [Browsable(false)]
        public String Name
        {
            set
            {
                _Name = value;
            }
            get
            {
                return _Name;
            }
        }

    }
}
