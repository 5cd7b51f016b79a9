using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.OracleClient;
using System.Data.Common;
using System.Configuration;
using System.Configuration.Provider;

namespace VSGeneric
{
    /// <summary>
    /// This enumeration is used in e.g. GetProviderFromConfigFile.
    /// </summary>
    enum provider { sqlserver, oracle, oledb, odbc };

    /// <summary>
    /// Entry point plus helper methods that each produce a provider-neutral connection, factory or
    /// rewritten connection string.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            Program vsteg = new Program();
            // Uses the SqlClient factory's connection string builder to point the "Publications"
            // connection string at MyOtherServer and save it to the executable's config file.
            vsteg.RewriteConnectionStringAndUpdateConfigFile(DbProviderFactories.GetFactory("System.Data.SqlClient"), "MyOtherServer");
        }

        /// <summary>
        /// Get the correct database provider type from the config file. Data is hard-coded in the config file,
        /// which makes this implementation much less useful. So we need to get data from the user, so he
        /// can make his choice along with the connection string
        /// </summary>
        /// <returns>a value from the provider enumeration</returns>
        public provider GetProviderFromConfigFile()
        {
            // Logic to extract database provider from config file, I'll just fake it by hard-wiring;
            // this is NOT what you want to do; proper way is to use **the user** to figure out the right
            // provider; this user is NOT going to modify the config file
            return provider.sqlserver;
        }

        /// <summary>
        /// Return a database connection, based on class IDbConnection. This interface returns many method
        /// calling errors, so I'd not recommend this approach unless you know what you're doing
        /// </summary>
        public IDbConnection GetConnectionInterface()
        {
            // Provider choice always comes from GetProviderFromConfigFile, which currently always
            // yields sqlserver.
            provider dataProvider = GetProviderFromConfigFile();

            IDbConnection conn = null;

            // Only sqlserver and oracle are mapped; oledb and odbc fall through with conn still
            // null.
            switch (dataProvider)
            {
                case provider.sqlserver:
                    conn = new SqlConnection();
                    break;
                case provider.oracle:
                    conn = new OracleConnection();
                    break;
            }
            // The returned connection has no connection string yet. It is null for any provider
            // other than sqlserver or oracle.
            return conn;
        }

        /// <summary>
        /// Return a database connection, using class DbConnection as its base. Mucho better than using
        /// some interface, at least Microsoft has seen fit to create an actual class that handles the job;
        /// think of it as an abstract class in other oo languages; you'll need to still handle the
        /// connectionstring (prefably from a configfile, where ALL you app-specific configs go)
        /// </summary>
        public DbConnection GetConnectionBaseClass()
        {
            // Same selection rule as GetConnectionInterface, but typed as DbConnection so callers
            // get the base class members.
            provider dataProvider = GetProviderFromConfigFile();

            DbConnection conn = null;

            // Only sqlserver and oracle are mapped; oledb and odbc leave conn null.
            switch (dataProvider)
            {
                case provider.sqlserver:
                    conn = new SqlConnection();
                    break;
                case provider.oracle:
                    conn = new OracleConnection();
                    break;
            }
            // The returned connection is unconfigured, or null for unmapped providers.
            return conn;
        }

        /// <summary>
        /// This is variation 2 of the GetConnectionBaseClass, which is much better for doing just
        /// about any ado.net stuff
        /// </summary>
        public DbConnection GetConnectionBaseClass2()
        {
            // The factory comes from the first registered provider, not from configuration.
            DbProviderFactory dbFactory = GetProviderFactoryFromUserInput();

            // A factory that cannot build connections returns null from CreateConnection, so
            // callers must handle a null return.
            return dbFactory.CreateConnection();
        }

        /// <summary>
        /// Simple routine for gettting a database factory to use from
        /// user input
        /// </summary>
        /// <returns></returns>
        public DbProviderFactory GetProviderFactoryFromUserInput()
        {
            // GetFactoryClasses returns one row per registered provider, and GetFactory accepts
            // such a row directly. If no provider is registered, Rows[0] throws.
            DataTable dbProviders;

            // Get the data table that lets you choose database provider
            dbProviders = DbProviderFactories.GetFactoryClasses();

            // This is just a dummy choice, the actual implementation
            // needs a wizard OR a simple console app 
            DataRow choice = dbProviders.Rows[0];

            // Create the db provider base class
            DbProviderFactory dbFactory = DbProviderFactories.GetFactory(choice);

            // The caller receives the factory for whichever provider is listed first in the table.
            return dbFactory;
        }

    /// <summary>
    /// This method figures out the best database connection class in the DbProviderFactoies collection, and
    /// initializes it from app config file; this is what you'll be using most of the time; though
    /// there's offlcourse several ways to go around the same matter
    /// </summary>
    public DbConnection GetInitializedConnectionBaseClass()
    {
        // Null is returned unchanged when the provider cannot create connections.
        DbConnection result = null;

        // First get the connection string from app.config;
        // Notice the name of the entry should also be
        // passed in from config file, but I'm hard wiring it in this dummy tut
        ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings["Publications"];

        // Let's create and init the db provider factory
        DbProviderFactory dbFactory = DbProviderFactories.GetFactory(settings.ProviderName);

        // The factory hands back an unconfigured connection, or null when it cannot build
        // connections; then result stays null and no connection string is applied.
        result = dbFactory.CreateConnection();
        if (result != null)
        {
	    // Pay attention, the connection and its str needs to be initialized just as I'm telling you!!!
	    result.ConnectionString = settings.ConnectionString;
	}

        // The result is a connection with its string set, or null; it is never opened here.
        return result;
    }

        /// <summary>
        /// This method further initializes a database connection class for you by changing its
        /// data source. Notice that this will NOT write back to the app.config file, because
        /// the design suggests the config file given by ms will persist until you use the
        /// framework to overwrite it; do that by yourself
        /// </summary>
        public void ChangeDataSourceOrProvider()
        {
            // Get the data source from user input, using the same db factory routine as above.
            DbProviderFactory dbFactory = GetProviderFactoryFromUserInput();

            // Get an evumerator to web sources if the target database can produce it
            if (dbFactory.CanCreateDataSourceEnumerator)
            {
                // Create the enumerator for querying for servers
                DbDataSourceEnumerator servers = dbFactory.CreateDataSourceEnumerator();
                // Each row of this table describes one discovered server. The InstanceName column
                // may hold DBNull for a default instance, so the data source becomes
                // "ServerName\InstanceName" only when an instance exists. For example, "DBHOST"
                // with "SQLEXPRESS" gives "DBHOST\SQLEXPRESS". An empty table makes Rows[0] throw.
                DataTable dtServers = servers.GetDataSources();
                // Fetch first row; cheating a bit, but this depends on the user as well
                DataRow firstDBServer = dtServers.Rows[0];

                // The server name is always present; fetch it from the row
                string dataSource = (string)firstDBServer["ServerName"];
                // If there's an instance name as well, change data source string accordingly
                if (firstDBServer["InstanceName"] != null && !(firstDBServer["InstanceName"] is DBNull))
                    dataSource += "\\" + firstDBServer["InstanceName"];

                // Set the newly discovered datasource as opposed to the one from app.config file
                RewriteConnectionStringAndUpdateConfigFile(dbFactory, dataSource);
            }
            else
                Console.WriteLine("Source must be changed manually");
        }

        /// <summary>
        /// This seems to be the consensus of the ado.net guys out there: base class utility methods
        /// seem to need an updated connection string... I agree. Beware; this method is
        /// a bit complicated to the non-programmer as well, so it needs further extraction.
        /// </summary>
        public void RewriteConnectionStringAndUpdateConfigFile(DbProviderFactory f, string dataSource)
        {
            // Get the configuration of the executable for our app in question
            Configuration appConfig = ConfigurationManager.OpenExeConfiguration(_progname);

            // Create a base class for the dictionary of connection strings we'll be using
            DbConnectionStringBuilder conStrBuilder = f.CreateConnectionStringBuilder();
            // Make that base class aware of the data it should boost about
            conStrBuilder.ConnectionString = appConfig.ConnectionStrings.ConnectionStrings["Publications"].ConnectionString;

            // Is this a well-formed connection string?
            if (conStrBuilder.ContainsKey("Data Source"))
            {
                // Remove the old data source setting
                conStrBuilder.Remove("Data Source");
                // Add the new one
                conStrBuilder.Add("Data Source", dataSource);

                // Set the the new information back for our application
                appConfig.ConnectionStrings.ConnectionStrings["Publications"].ConnectionString = conStrBuilder.ConnectionString;
                // Save back to app.config file
                appConfig.Save();
            }

            // Above are the base line elements, but there are offlcourse other fine-tuning elements as well;
            // the properties on that base class give you a hint of where to further look
        }

        // Hard-wired name for the  executable's own app.config file; you could use relative URI as is;
        // the full uri used as an overkill to avoid unknown errors due to unknown deployment environment
        string _progname = AppDomain.CurrentDomain.BaseDirectory + "VSGeneric.exe";
    }
}
