/*
 * Holds the running application's state: a user, a database connection opened on demand, a
 * string-keyed object store guarded by a lock, a session ID, a generated 8-character key, and the
 * details of an outgoing send. Sub forms call FireMainShowMsg to reach whatever handler the main
 * form attached to onMainShowMsg. The DBConn property creates the connection on first use and
 * reopens it whenever it is found not open. CloseDBConn drops the connection, so the next DBConn
 * read builds a new one. SysSession hands out one shared instance, though Session can also be
 * constructed directly.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using LorveRel.Interfaces;


namespace LorveRel
{
    [Serializable]
    public class Session
    {
        #region Variables

        //User info.
        private IUserInfo _userInfo;

        private DBConn _DBConn;

        //Call back object.
        private Dictionary<string, object> _saveObj;

        //Where this sessin for network.
        private bool _IsLoginNet;

        //Singleton
        static Session _Session;

        //Events
        /// <summary>
        /// An event handled in Main form, receiving any message from other sub form.
        /// </summary>
        public event evMainShowMsg onMainShowMsg;
        #endregion

        #region SessionID
        /// <summary>
        /// A new GUID string for each instance, so two Sessions start with different IDs. The
        /// SessionID setter can replace it with any value.
        /// </summary>
        private string _SessionID = System.Guid.NewGuid().ToString();
        #endregion

        #region Sip EquitKey for call
        private string _EquitKey = "";
        #endregion

        #region SendDataSave
        /// <summary>
        /// Each Session starts with its own empty SendDataSession. The SendDataSave setter can
        /// replace it.
        /// </summary>
        private SendDataSession _SendDataSave = new SendDataSession();
        #endregion

        #region Constructor.
        public Session()
        {
            _saveObj = new Dictionary<string, object>();
        }

        #endregion

        #region Function
        /// <summary>
        /// The short form forwards the message with a process value of 0 and an empty action
        /// message.
        /// </summary>
        public void FireMainShowMsg(string pcMsg)
        {
            FireMainShowMsg(pcMsg, 0, "");
        }
        public void FireMainShowMsg(string pcMsg, int piProcessInt, string pcActionMsg)
        {
            // With no subscriber, the message is dropped without any error.
            if (onMainShowMsg != null)
            {
                onMainShowMsg(pcMsg, piProcessInt, pcActionMsg);
            }
        }
        #endregion

        #region Database
        #region UserInfo
        /// <summary>
        /// User info.
        /// </summary>
        public IUserInfo UserInfo
        {
            set
            {
                _userInfo = value;
            }
            get
            {
                return _userInfo;
            }
        }
        #endregion

        #region DBConnection
        /// <summary>
        /// Database connection.
        /// </summary>
        public DBConn DBConn
        {
            get
            {
                // The connection is created only when the field is empty. If AppEnv.CreateDBConn
                // returns null, the property returns null and no Open is attempted.
                if (_DBConn == null)
                {
                    _DBConn = AppEnv.CreateDBConn(AppEnv.DBConnectConfig);
                }
                // The error and action handlers are attached when the connection is found not open,
                // just before Open; any earlier attachment is removed first, so they never pile up.
                if (_DBConn != null && (!_DBConn.IsOpened))
                {
                    _DBConn.OnDBConnectionError -= new evDBConnectionError(_DBConn_OnDBConnectionError);
                    _DBConn.OnDBConnectionError += new evDBConnectionError(_DBConn_OnDBConnectionError);
                    _DBConn.OnDBConnAction -= new evDBConnAction(_DBConn_OnDBConnAction);
                    _DBConn.OnDBConnAction += new evDBConnAction(_DBConn_OnDBConnAction);
                    _DBConn.Open();
                }
                return _DBConn;
            }
        }

        /// <summary>
        /// Logs each command and message pair reported by the connection as info. It is attached in
        /// the DBConn getter.
        /// </summary>
        void _DBConn_OnDBConnAction(string pcCommand, string pcMessage) {
            SonicLog.LogInfo(" Command:" + pcCommand + "\r\n" +
                            " Message:" + pcMessage + "\r\n "
                            );
        }

        /// <summary>
        /// Closing also clears the field. The next DBConn read then creates a new connection
        /// through AppEnv and attaches the handlers to it.
        /// </summary>
        public void CloseDBConn() {
            if (_DBConn != null) {
                _DBConn.Close();
                _DBConn = null;
            }
        }

        /// <summary>
        /// Logs connection errors together with the error numbers the connection reports.
        /// </summary>
        void _DBConn_OnDBConnectionError(string pcCommand, string pcMessage, string pcErrorNumbers)
        {
            SonicLog.LogError(" Command:" + pcCommand + "\r\n" +
                            " Message:" + pcMessage + "\r\n" +
                            "  ErrorNumbers:" + pcErrorNumbers 
                            );
        }
        #endregion

        #endregion

        #region PropSessionID
        public string SessionID
        {
            get
            {
                return _SessionID;
            }
            set
            {
                _SessionID = value;
            }
        }
        #endregion

        #region PropLoginType
        public bool IsLoginNet
        {
            set
            {
                _IsLoginNet = value;
            }
            get
            {
                return _IsLoginNet;
            }
        }
        #endregion

        #region PropEquitKey
        public string EquitKey
        {
            set
            {
                _EquitKey = value;
            }
            get
            {
                // Generates a new key until the stored key is exactly 8 characters long. An empty
                // key, or a key set to any other length, is replaced on the next read, and the
                // replacement is kept.
                while (string.IsNullOrEmpty(_EquitKey) || _EquitKey.Length != 8)
                {
                    _EquitKey = UtilStr.GetRnd(8, true, true, true, false, "");
                }
                return _EquitKey;
            }
        }
        #endregion

        #region PropSendDataSave
        public SendDataSession SendDataSave
        {
            get
            {
                return _SendDataSave;
            }
            set
            {
                _SendDataSave = value;
            }
        }
        #endregion

        #region DataCollect
        /// <summary>
        /// Get the specified Data.
        /// </summary>
        /// <param name="pcKey">Data index.</param>
        /// <returns>Data tract.</returns>
        public object getData(string pcKey)
        {
            // Returns null both for a missing key and for a key stored with null, so callers
            // cannot tell the two apart. A null key makes the Dictionary throw
            // ArgumentNullException.
            lock (_saveObj)
            {
                if (_saveObj.ContainsKey(pcKey))
                {
                    return _saveObj[pcKey];
                }
            }
            return null;
        }

        /// <summary>
        /// Set the specified Data.
        /// </summary>
        /// <param name="pcKey">Data index.</param>
        /// <param name="poData">Data tract.</param>
        public void setData(string pcKey, object poData)
        {
            lock (_saveObj)
            {
                // An existing key is overwritten instead of being rejected. Add in the else branch
                // cannot meet a duplicate, because the check and the insert run under the same
                // lock.
                if (_saveObj.ContainsKey(pcKey))
                {
                    _saveObj[pcKey] = poData;
                }
                else
                {
                    _saveObj.Add(pcKey, poData);
                }
            }
        }
        #endregion

        #region SysSession
        static public Session SysSession
        {
            get
            {
                // Built on first access, once even when threads race. Session can still be
                // constructed directly, so this is only the shared instance.
                return System.Threading.LazyInitializer.EnsureInitialized(ref _Session);
            }
        }
        #endregion
    }



    /// <summary>
    /// Carries the details of one outgoing request: batch number, serial number, request type, the
    /// full parameter payload, the send time and a return byte.
    /// </summary>
    public class SendDataSession {
        private int _BatchNo;
        /// <summary>
        /// 批次号
        /// </summary>
        public int BatchNo
        {
            get { return _BatchNo; }
            set { _BatchNo = value; }
        }

        private long _serialNo;
        /// <summary>
        /// 通讯流水号，按发送包的不同 serialNo 都输入如此方式，返回相应的就正确了
        /// </summary>
        public long serialNo
        {
            get { return _serialNo; }
            set { _serialNo = value; }
        }

        private String _ClientRequestType = "";
        /// <summary>
        /// 向服务器端请求的类型。
        /// </summary>
        public String ClientRequestType
        {
            get { return _ClientRequestType; }
            set { _ClientRequestType = value; }
        }

        private object _SendDatas;
        /// <summary>
        /// 发送时的完整参数包。
        /// </summary>
        public object SendDatas
        {
            get { return _SendDatas; }
            set { _SendDatas = value; }
        }

        private DateTime _SendTime = DateTime.Now;
        /// <summary>
        /// 发送时间
        /// </summary>
        public DateTime SendTime
        {
            get { return _SendTime; }
            set { _SendTime = value; }
        }

        /// <summary>
        /// Starts at 153, and Clear restores the same value.
        /// </summary>
        private byte _RetValue = Convert.ToByte("153");
        public byte RetValue
        {
            get
            {
                return _RetValue;
            }
            set
            {
                _RetValue = value;
            }
        }

        /// <summary>
        /// Resets every field except SendTime, which keeps its last set value or its construction
        /// time.
        /// </summary>
        public void Clear()
        {
            _BatchNo = 0;
            _serialNo = 0;
            _ClientRequestType = "";
            _SendDatas = null;
            _RetValue = Convert.ToByte("153");
        }
    }
}
