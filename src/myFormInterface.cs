/*
 * Declares form event delegates that pass an snQuery; evDataOperationRequested alone returns bool,
 * and evFieldValueChanged also passes the field name.
 */
using System;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using LorveRel.Log;
using LorveRel.Data;


namespace LorveRel
{
    public delegate bool evDataOperationRequested(snQuery poQuery);
    public delegate void evDataFilter(snQuery poQuery);
    public delegate void evRefreshRequested(snQuery poQuery);
    public delegate void evRecordMoved(snQuery poQuery);
    public delegate void evFieldValueChanged(snQuery poQuery, String pcFieldName);
}
