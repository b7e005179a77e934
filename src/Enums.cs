/*
 * Neither enum sets explicit values, so members number from 0 in declared order.
 */
namespace LorveRel
{
    public enum CovType
    {
        sqlQuary,
        jsStr,
        htmlStr,
        CtrlText,
        urlMsg
    }

    public enum SchemaActType
    {
        CREATE,
        ALTER,
        DROP,
        DROPCREATE
    }
}
