namespace Zensaro.Data.DataAccess
{
    public static class DBWorkflowResource
    {
        /// <summary>
        /// The NameValueCollection key that carries the database file's path.
        /// </summary>
        public const string DBNVColumnName = "DBName";
    }
}
