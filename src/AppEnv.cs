/*
 * Gives process-wide access to a database connection, the system session, the current local time
 * and a machine validation flag. CreateDBConn reads the connection settings through
 * DBConnectConfig, picks a DBConn subclass from the database type and copies the connection string
 * and version into it. Other database types are created by reflection from an assembly name
 * through AssemblyHelper.
 */
using System;
using System.Linq;
using LorveRel.Security;
using LorveRel.Data;

namespace LorveRel
{
    public class AppEnv
    {
       
        
        /// <summary>
        /// Set when the type is first used; without a default config file it is empty.
        /// </summary>
        private static string _LogFile = AppConfig.DefConfig.ReadString("LogFile");
        private static bool _IsMachineValidated = false;

        
        public static DBConn CreateDBConn(DBConfig poDBConfig)
        {
            DBConn result = null;
            try
            {
                DBConfig cfg = DBConnectConfig;
                if (cfg != null)
                {

                    // The type is normalized by UtilStr.UAndT before matching; "ACCESS" and
                    // "OLEDB" both give DBConnOledb.
                    switch (UtilStr.UAndT(cfg.DBType))
                    {
                        case "ACCESS":
                        case "OLEDB":
                            {
                                result = new DBConnOledb();
                                break;
                            }
                        case "ODBC":
                            {
                                result = new DBConnOdbc();
                                break;
                            }
                        case "SQL":
                            {
                                result = new DBConnSql();
                                break;
                            }
                        default:
                            // DBAssembly is passed to AssemblyHelper in its "Lib:Type" form; an
                            // object that is not a DBConn leaves result null.
                            if (cfg.DBAssembly != "")
                            {
                                object oi = AssemblyHelper.CreateInstance(cfg.DBAssembly);
                                result = oi as DBConn;
                            }
                            break;
                           
                    }
                    // Connection details are only copied when a connection type was resolved;
                    // otherwise null is returned.
                    if (result != null)
                    {
                        result.ConnectStr = cfg.ConnectionStr;
                        result.DBVersion = cfg.DBVersion;
                    }
                  
                }
            }
            catch (System.Exception e)
            {

                // Any exception is logged and result is returned as it stood at that point.
                SonicLog.LogException(e);
            }
            return result;
        }

        public static Session session
        {
            get
            {
                return Session.SysSession;
        
          
            } //get
        } // session

        public static DateTime CurrentTime
        {
            get
            {
                return DateTime.Now;
            }
        }

        /// <summary>
        /// Fetch the database connection information from configuration file for program
        /// </summary>
        
        public static DBConfig DBConnectConfig
        {
            get
            {
                // The settings are read again on every access, not cached.
                return Security.AppEnv.ReadConnectionConfig();
            }
        }

        /// <summary>
        /// Only a positive result is cached: once true, MySecurity is never asked again, while a
        /// false result is checked again on the next call.
        /// </summary>
        public static bool IsMachineValidated()
        {
            bool result = _IsMachineValidated;
            if (!result)
            {
                result = MySecurity.IsMachineValidated();
            }
            _IsMachineValidated = result;
            return result;
        }


    } // AppEnv

}
