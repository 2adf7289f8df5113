/*
 * Base class for database services: the constructor reads the LANNETRA connection string from
 * configuration and decrypts it with DES into connStr.
 */
namespace LANNETRA.Service
{
    using System;
    using System.Configuration;
    using MySql.Data.MySqlClient;
    using LANNETRA.Model;
    using log4net.Config;

    /// <summary>
    /// 本类为所有数据库操作服务类提供操作数据库所需的公共方法
    /// </summary>
    public class DBService
    {
        protected string connStr = "";

        public DBService()
        {
           connStr = SecurityHelper.DecryptWithDES(ConfigurationManager.ConnectionStrings["LANNETRA"].ConnectionString);
           // An empty decryption result stops construction, so no subclass is built without a
           // connection string.
           if (string.IsNullOrEmpty(connStr))
           {
               throw new Exception("missing configuration");
           }
        }
    }
}
