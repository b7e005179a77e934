/*
 * Routes each category of log message first to SysLog.Write and then to any handlers of the static
 * LogInfoEvnet, passing the same text and a LogMsgType to both. LogException first builds that
 * text from the exception's source, target site, stack trace and message.
 */
using System;
using LorveRel.Log.ThreadLog;
using LorveRel.Log;
using LorveRel;

namespace LorveRel
{
	#region SonicLog.
	/// <summary>
	/// SonicLog 的摘要说明。
	/// </summary>
	public sealed class SonicLog
	{
		/// <summary>
		/// Because the event is static, a handler stays attached for the life of the process unless
		/// it is removed. It receives messages of every category.
		/// </summary>
		public static event evLogInfo LogInfoEvnet;
		/// <summary>
		/// 记录基本功能日志.
		/// </summary>
		public static void LogAuthorize(string pcMessage)
		{
			// The write comes first, so if SysLog.Write throws, the event is not raised for that
			// message.
			SysLog.Write(pcMessage,LogMsgType.Authorize);
			FireLogEvent(pcMessage,LogMsgType.Authorize);
		}
		/// <summary>
		/// 记录启动机群情况
		/// </summary>
		public static void LogOpenLogs(string pcMessage)
		{
			SysLog.Write(pcMessage,LogMsgType.OpenLogs);
			FireLogEvent(pcMessage,LogMsgType.OpenLogs);
		}
		/// <summary>
		/// 记录采编情况
		/// </summary>
		public static void LogCoding(string pcMessage)
		{
			SysLog.Write(pcMessage, LogMsgType.Coding);
			FireLogEvent(pcMessage, LogMsgType.Coding);
		}
		/// <summary>
		/// 记录人员及权限分配情况
		/// </summary>
		public static void LogPersons(string pcMessage)
		{
			SysLog.Write(pcMessage, LogMsgType.Persons);
			FireLogEvent(pcMessage, LogMsgType.Persons);
		}
		/// <summary>
		/// 记录系统参数设定情况
		/// </summary>
		public static void LogSysParameter(string pcMessage)
		{
			SysLog.Write(pcMessage, LogMsgType.SysParameter);
			FireLogEvent(pcMessage, LogMsgType.SysParameter);
		}
		/// <summary>
		/// 记录异常日志.
		/// </summary>
		/// <param name="err"></param>
		public static void LogException(Exception err)
		{
			//Send the log.
			SysLog.Write("Source:" + err.Source
                                + "\r\nTargetSite:" + err.TargetSite
								                + "\r\nStackTrace:" + err.StackTrace
					                      + "\r\nMessage:" + err.Message, LogMsgType.Error);
			// Handlers get the same four labelled parts, separated by \r\n, that were written to
			// the log.
			FireLogEvent("Source:" + err.Source
                        + "\r\nTargetSite:" + err.TargetSite
						+ "\r\nStackTrace:" + err.StackTrace
						+ "\r\nMessage:" + err.Message, LogMsgType.Error);
		}
		/// <summary>
		/// 记录错误日志.
		/// </summary>
		public static void LogError(string pcMessage)
		{
			SysLog.Write(pcMessage, LogMsgType.Error);
			FireLogEvent(pcMessage, LogMsgType.Error);
		}
		/// <summary>
		/// 记录信息日志.
		/// </summary>
		public static void LogInfo(string pcMessage)
		{
			SysLog.Write(pcMessage, LogMsgType.Information);
			FireLogEvent(pcMessage, LogMsgType.Information);
		}
		/// <summary>
		/// 记录警告日志.
		/// </summary>
		public static void LogWarning(string pcMessage)
		{
			SysLog.Write(pcMessage, LogMsgType.Warning);
			FireLogEvent(pcMessage, LogMsgType.Warning);
		}
		/// <summary>
		/// 记录未知信息日志.
		/// </summary>
		public static void LogUnknown(string pcMessage)
		{
			SysLog.Write(pcMessage, LogMsgType.Unknown);
			FireLogEvent(pcMessage, LogMsgType.Unknown);
		}
        /// <summary>
        /// 清除
        /// </summary>
		public static void Dispose()
		{
			// Disposes only SysLog. Handlers attached to LogInfoEvnet remain attached.
			SysLog.Dispose();
		}
		/// <summary>
		/// Shared by every Log method, so all categories notify handlers in the same way.
		/// </summary>
		private static void FireLogEvent(string logInfo, LogMsgType poMsgType)
		{
			// With no handler attached, the message is only written through SysLog.
			if (LogInfoEvnet != null)
			{
				LogInfoEvnet(logInfo,poMsgType);
			}
		}
	}
	#endregion
}
