/*
 * Tests Program's connection helpers, which build ADO.NET connections through DbProviderFactories.
 * They check the configured provider, the first registered factory, and the Publications
 * connection string. Two tests also run the program's config rewrite and compare
 * VSGeneric.exe.config before and after. Tests that touch the file snapshot its bytes first and
 * write or compare them at the end. The test that captures Console.Out restores it in a finally
 * block.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using Xunit;

namespace VSGeneric.Tests
{
    // One class, so the tests that read or write VSGeneric.exe.config and Console.Out run in turn.
    public class ProgramTests
    {
        // The runner's AppDomain base has no trailing separator, where a started exe's has one.
        static readonly string BaseDirectory = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        /// <summary>
        /// The config file that VSGeneric.exe reads and rewrites, next to the test assembly.
        /// </summary>
        static readonly string ExeConfig = BaseDirectory + "VSGeneric.exe.config";

        [Fact]
        public void ConfiguredProviderGivesBareSqlConnection()
        {
            Program program = new Program();

            IDbConnection viaInterface = program.GetConnectionInterface();
            DbConnection viaBaseClass = program.GetConnectionBaseClass();

            Assert.IsType<SqlConnection>(viaInterface);
            Assert.IsType<SqlConnection>(viaBaseClass);
            // A connection made straight from the factory has no connection string until one is
            // set.
            Assert.True(string.IsNullOrEmpty(viaInterface.ConnectionString));
            Assert.True(string.IsNullOrEmpty(viaBaseClass.ConnectionString));
        }

        [Fact]
        public void FirstRegisteredFactoryGivesItsConnection()
        {
            // Row 0 of the registered factory table is the factory the test expects Program to
            // pick.
            DbProviderFactory first = DbProviderFactories.GetFactory(DbProviderFactories.GetFactoryClasses().Rows[0]);
            Program program = new Program();

            Assert.Same(first, program.GetProviderFactoryFromUserInput());
            Assert.Equal(first.CreateConnection().GetType(), program.GetConnectionBaseClass2().GetType());
        }

        [Fact]
        public void ChangeDataSourceWithoutEnumeratorAsksForManualChange()
        {
            // Snapshot taken so the test can show that printing the message leaves the file
            // untouched.
            byte[] before = File.ReadAllBytes(ExeConfig);
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                new Program().ChangeDataSourceOrProvider();
            }
            finally
            {
                // Restored in finally so later tests write to the real console even if the call
                // throws.
                Console.SetOut(console);
            }

            // Trim drops the line break that a WriteLine-style call would add.
            Assert.Equal("Source must be changed manually", output.ToString().Trim());
            Assert.Equal(before, File.ReadAllBytes(ExeConfig));
        }

        [Fact]
        public void StartRewritesPublicationsDataSourceAndKeepsTheRest()
        {
            byte[] before = File.ReadAllBytes(ExeConfig);
            // Start from src/App.config as built, whatever an earlier start left in the file.
            File.Copy(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, ExeConfig, true);
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = BaseDirectory;
            // The exe runs in its own domain, with its own base directory, and its config is
            // reopened from disk afterwards.
            AppDomain program = AppDomain.CreateDomain("VSGeneric", null, setup);
            try
            {
                program.ExecuteAssembly(BaseDirectory + "VSGeneric.exe");

                // Expected value is the built Publications string with only its DataSource
                // swapped.
                SqlConnectionStringBuilder expected = new SqlConnectionStringBuilder(
                    ConfigurationManager.ConnectionStrings["Publications"].ConnectionString);
                expected.DataSource = "MyOtherServer";
                SqlConnectionStringBuilder rewritten = new SqlConnectionStringBuilder(
                    ConfigurationManager.OpenExeConfiguration(BaseDirectory + "VSGeneric.exe")
                        .ConnectionStrings.ConnectionStrings["Publications"].ConnectionString);
                // EquivalentTo compares keywords and values, so reordering or reformatting the
                // string doesn't fail the test; the message shows the actual string.
                Assert.True(expected.EquivalentTo(rewritten), rewritten.ConnectionString);
            }
            finally
            {
                AppDomain.Unload(program);
                // Unload comes first, then the original bytes go back for the other tests.
                File.WriteAllBytes(ExeConfig, before);
            }
        }

        [Fact]
        public void InitializedConnectionCarriesPublicationsString()
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings["Publications"];

            DbConnection connection = new Program().GetInitializedConnectionBaseClass();

            // The connection must have the type that the configured provider name produces.
            Assert.IsType(DbProviderFactories.GetFactory(settings.ProviderName).CreateConnection().GetType(), connection);
            Assert.Equal(settings.ConnectionString, connection.ConnectionString);
        }
    }
}
