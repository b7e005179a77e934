namespace LorveRel.Data
{
    /// <summary>
    /// Same members in the same order as LorveRel.SchemaActType, so the values 0 to 3 line up.
    /// </summary>
    public enum ActType
    {
        CREATE,
        ALTER,
        DROP,
        DROPCREATE
    }
}
