namespace Log2SQL
{
    /// <summary>
    /// How LogImport signs in to SQL Server.
    /// </summary>
    public enum SQLServerAuthMode
    {
        WindowsAuthentication,
        SQLAuthentication
    }
}
