/*
 * Holds one stored-procedure parameter for ExecuteStoredProc: a trimmed name without "@", a
 * SqlDbType, an optional length, an output flag and a value kept as text, into which output
 * results are written back.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using LorveRel.Interfaces;

namespace LorveRel.Data.Core
{
    public class SqlSPPar : INpId
    {
        private bool _IsOutput=false;
        private string _ParameterName;
        private SqlDbType _ParameterType;
        /// <summary>
        /// Zero, the default, means ExecuteStoredProc sets no Size for this parameter.
        /// </summary>
        private int _ParaLength;
        private string _ParameterValue = "";

        public string Id
        {
            get { return _ParameterName; }
            // The setter ignores its value, so Id always equals the trimmed name given to the
            // constructor.
            set { }
        }

        public bool IsOutput
        {
            get { return _IsOutput; }
            set { _IsOutput = value; }
        }

        public SqlSPPar(string pcParameterName, SqlDbType pcParameterType)
        {
            // The name is trimmed once here; a null name throws.
            _ParameterName = pcParameterName.Trim();
            _ParameterType = pcParameterType;
        }

        /// <summary>
        /// 参数名
        /// </summary>
        public string ParameterName
        {
            get { return _ParameterName; }
        }

        /// <summary>
        /// 参数类型
        /// </summary>
        public SqlDbType ParameterType
        {
            get { return _ParameterType; }
        }

        /// <summary>
        /// 参数值
        /// </summary>
        public string ParameterValue
        {
            get { return _ParameterValue; }
            set { _ParameterValue = value; }
        }

        public int ParaLength
        {
            get
            {
                return _ParaLength;
            }
            set
            {
                _ParaLength = value;
            }
        }
    }
}
