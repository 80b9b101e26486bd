/*
 * Wraps an ADO.NET provider connection so scripts can run a text query and get the rows back as an
 * AseTableVar. A provider factory is resolved once, at construction, from the provider name. Each
 * query opens a fresh connection through Initialize, runs the command, packages the reader into a
 * 1-based table, and then closes and disposes the connection. Failures are caught, logged and kept
 * in _lastError, which LastDbErrorMessage reports once and then clears. NewDbConnection only
 * returns an object whose connection could be opened, though it closes that test connection again
 * before returning.
 */
using System;
using System.Linq;
using System.Data.Common;
using System.Text;
using PelteMex.AseCore.Ast;
using PelteMex.LWData;
using PelteMex.AseActionCommon;

namespace PelteMex.AseAtom
{
    using System.Globalization;

    [ActionAttr(null, "this_DescriptionKey", ActionCategory.Database)]
    public class AseDbConnection
    {
        /// <summary>
        /// Null when the provider name is empty or not registered; Initialize then throws, and
        /// callers catch and record that exception.
        /// </summary>
        private DbProviderFactory _factory;
        private DbConnection _connection;
        private string _providerTypeString;
        private string _connectionString;
        /// <summary>
        /// Most recent caught exception. It is cleared by a successful reader call or by reading
        /// LastDbErrorMessage.
        /// </summary>
        private Exception _lastError;

        [ActionAttr(null, "NewDbConnection_DescriptionKey")]
        public static AseDbConnection NewDbConnection(
            [ActionParam("param_provider_type")] string providerTypeString,
            [ActionParam("param_connection_string")] string connectionString)
        {
            var connectionObject = new AseDbConnection(providerTypeString, connectionString);
            // TestConnection opens and then closes a connection, so the returned object holds no
            // open connection and later queries open it again.
            if (!connectionObject.TestConnection())
                return null;

            return connectionObject;
        }

        private DbConnection DbConnection
        {
            get
            {
                return _connection;
            }
        }

        [ActionAttr(null, "ExecuteQuery_DescriptionKey")]
        public static AseTableVar ExecuteQuery(AtomContext context,
                                           [ActionParam("this_DescriptionKey")]
                                           AseDbConnection connectionObject,
                                           [ActionParam("param_query_string")] string queryString)
        {
            return connectionObject.ExecuteQuery(context, queryString);
        }

        public string LastDbErrorMessage
        {
            [ActionAttr(null, "GetLastDbErrorMessage_DescriptionKey")]
            [ActionParam(ActionParamType.Expression, "connectionObject", "this_DescriptionKey")]
            get
            {
                // Reading the message clears it, so a second read returns an empty string until
                // another error occurs.
                var detailedError = _lastError == null ? "" : _lastError.Message;
                _lastError = null;
                return detailedError;
            }
        }

        private AseDbConnection(string providerTypeString, string connectionString)
        {
            _connection = null;
            _providerTypeString = providerTypeString;
            _connectionString = connectionString;

            // An empty name skips the lookup. An unknown name makes GetFactory throw
            // ArgumentException, which is swallowed. Both leave _factory null, so the failure
            // surfaces later as an exception from Initialize.
            if (!string.IsNullOrEmpty(_providerTypeString))
            {
                try
                {
                    _factory = DbProviderFactories.GetFactory(providerTypeString);
                }
                catch (ArgumentException)
                {
                    _factory = null;
                }
            }
        }

        /// <summary>
        /// Returns true only when Initialize ends with an open connection. Exceptions from
        /// Initialize, such as an unknown provider, propagate to the caller.
        /// </summary>
        public bool OpenConnection()
        {
            if (_connection == null || _connection.State != System.Data.ConnectionState.Open)
            {
                Initialize();
            }

            return _connection != null && _connection.State == System.Data.ConnectionState.Open;
        }

        public void CloseConnection()
        {
            if (_connection != null)
            {
                _connection.Close();
                _connection.Dispose();
                _connection = null;
            }
        }

        /// <summary>
        /// Opens, queries and closes the connection in the finally block on every path, so each
        /// call uses its own connection. A null result means the open failed, the reader was null,
        /// or an exception occurred; an exception is stored and logged together with the query
        /// text.
        /// </summary>
        public AseTableVar ExecuteQuery(AtomContext context, string queryString)
        {
            try
            {
                AseTableVar table = null;
                if (!OpenConnection())
                {
                    return table;
                }

                // The inner overload returns null instead of throwing when the command fails,
                // having already recorded and logged the error.
                using (var dataReader = ExecuteQuery(queryString))
                {
                    if (dataReader != null)
                        table = PackageResults(dataReader);
                }

                return table;
            }
            catch (Exception e)
            {
                _lastError = e;
                LogManager.LogSoftwareError(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "An error occurred while executing the db command \"{0}\"\r\nError Details:\r\n{1}",
                        queryString, e.ToString()));
                return null;
            }
            finally
            {
                CloseConnection();
            }
        }

        /// <summary>
        /// Requires a connection the caller has already opened; without one it returns null and
        /// leaves _lastError unchanged. The caller owns the returned reader and must dispose it.
        /// </summary>
        public System.Data.Common.DbDataReader ExecuteQuery(string queryString)
        {
            System.Data.Common.DbDataReader dataReader = null;

            try
            {
                if (_connection == null || _connection.State != System.Data.ConnectionState.Open)
                {
                    return null;
                }

                using (var command = _connection.CreateCommand())
                {
                    command.CommandText = queryString;
                    command.CommandType = System.Data.CommandType.Text;
                    dataReader = command.ExecuteReader();
                }

                // A successful execution clears any earlier error.
                _lastError = null;
            }
            catch (Exception e)
            {
                _lastError = e;
                string detailedError = string.Format(
                    CultureInfo.InvariantCulture, 
                    "An error occurred while executing the db command \"{0}\"\r\nError Details:\r\n{1}", 
                    queryString, e.ToString());
                System.Diagnostics.Trace.WriteLine(detailedError);
                LogManager.LogSoftwareError(detailedError);
            }

            return dataReader;
        }

        /// <summary>
        /// The finally block closes and disposes the connection on every path, including success,
        /// so this only proves that opening works.
        /// </summary>
        public bool TestConnection()
        {
            try
            {
                if (_connection == null || _connection.State != System.Data.ConnectionState.Open)
                {
                    Initialize();
                }

                return _connection != null && _connection.State == System.Data.ConnectionState.Open;
            }
            catch (Exception e)
            {
                _lastError = e;
                string detailedError = string.Format(
                    CultureInfo.InvariantCulture,
                    "An error occurred while testing the db connnection.\r\nError Details:\r\n{0}",
                    e.ToString());
                System.Diagnostics.Trace.WriteLine(detailedError);
                LogManager.LogSoftwareError(detailedError);
                return false;
            }
            finally
            {
                if (_connection != null)
                {
                    _connection.Close();
                    _connection.Dispose();
                    _connection = null;
                }
            }
        }

        private void Initialize()
        {
            // The message names the provider, or <empty> when none was given, and reaches
            // _lastError through the caller's catch block.
            if (_factory == null)
            {
                throw new Exception(
                    string.Format(
                        CultureInfo.InvariantCulture, 
                        "Unrecognized database provider type: \"{0}\".", 
                        (string.IsNullOrEmpty(_providerTypeString)) ? "<empty>" : _providerTypeString));
            }

            // A connection that is open or busy is reused as is; a closed or broken one is
            // disposed and replaced.
            if (_connection != null)
            {
                switch (_connection.State)
                {
                    case System.Data.ConnectionState.Open:
                    case System.Data.ConnectionState.Connecting:
                    case System.Data.ConnectionState.Executing:
                    case System.Data.ConnectionState.Fetching:
                        // the connection is still in use, so it is kept as it is
                        return;
                }

                _connection.Dispose();
                _connection = null;
            }

            if (_connection == null)
            {
                // The factory may return null; _connection then stays null and callers report
                // false instead of throwing.
                _connection = _factory.CreateConnection();
                if (_connection != null)
                {
                    _connection.ConnectionString = _connectionString;
                    _connection.Open();
                }
           }
        }

        /// <summary>
        /// Counts the open and busy states as initialized, matching the states Initialize keeps.
        /// </summary>
        private bool IsInitialized()
        {
            if (_connection == null)
            {
                return false;
            }

            switch (_connection.State)
            {
                case System.Data.ConnectionState.Fetching:
                case System.Data.ConnectionState.Executing:
                case System.Data.ConnectionState.Open:
                case System.Data.ConnectionState.Connecting:
                    return true;

                case System.Data.ConnectionState.Closed:
                case System.Data.ConnectionState.Broken:
                default:
                    return false;
            }
        }

        private static AseTableVar PackageResults(System.Data.Common.DbDataReader dataReader)
        {
            var table = new AseTableVar();

            int currentRow = 0;
            while (dataReader.Read())
            {
                for (int field = 0; field < dataReader.FieldCount; ++field)
                {
                    // Column names are taken from the first row only, so a query that returns no
                    // rows yields a table with no columns.
                    if (currentRow == 0)
                    {
                        table.AddColumn(dataReader.GetName(field));
                    }

                    var fieldValue = dataReader.IsDBNull(field) ? null : dataReader.GetValue(field);
                    // String fields lose their trailing spaces, so a fixed-width "abc   " becomes
                    // "abc". Indices are 1-based: field 0 of the first row goes to (1,1).
                    if (dataReader.GetFieldType(field) == typeof(string) && fieldValue != null)
                    {
                        table.SetElement(currentRow + 1, field + 1, fieldValue.ToString().TrimEnd(' '));
                    }
                    else
                    {
                        table.SetElement(currentRow + 1, field + 1, fieldValue);
                    }
                }

                ++currentRow;
            }

            // Each packaged row is written to the trace output as space-separated values.
            foreach (var row in table.EnumRows())
            {
                var rowString = new StringBuilder();
                foreach (var element in row.EnumItems())
                {
                    rowString.Append(element + " ");
                }
                System.Diagnostics.Trace.WriteLine(rowString);
            }

            return table;
        }
    }
}
