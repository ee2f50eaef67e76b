namespace Log2SQL
{
    /// <summary>
    /// Where LogImport sends its SQL: a SQL Server database, an Access .mdb file or a script file.
    /// </summary>
    public enum ImportMode
    {
        SQLImport,
        MDBImport,
        GenerateScript
    }
}
