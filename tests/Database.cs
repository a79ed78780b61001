using System.Data.SqlClient;

namespace TPGEContainers.Tests
{
    // Reads what a setter wrote where the library has no getter for it.
    internal static class Database
    {
        public static object Scalar(string sql)
        {
            using (SqlConnection cnn = new SqlConnection(new TPGEContainer().Connectionstring))
            {
                cnn.Open();
                return new SqlCommand(sql, cnn).ExecuteScalar();
            }
        }
    }
}
