/*
 * Declares the void event delegates for connection actions and errors, page changes and moves, log
 * output, main-window messages and data operation errors, so handlers report back only through
 * arguments.
 */
using System;
using LorveRel.Data;
using LorveRel;
using LorveRel.Log;

namespace LorveRel
{
    public delegate void evDBConnAction(string pcCommand, string pcMessage);
    public delegate void evDBConnectionError(string pcCommand, string pcMessage, string pcErrorNumbers);
    public delegate void evPageChanged(QueryPagePara poPage);
    public delegate void evPageMoved(snQuery poQuery);
    public delegate void evLogInfo(String logInfo, LogMsgType poMsgType);
    public delegate void evMainShowMsg(string pcMsg, int piProcessInt, string pcActionMsg);
    public delegate void evDBOperationError(string pcErrorMsgs, string ErrorFields);
}
