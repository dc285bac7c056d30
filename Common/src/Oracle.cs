/*
 * Wraps one OLE DB connection to an Oracle database and keeps it open from construction until
 * Dispose. The constructors open that connection, and every other member runs its query, update or
 * procedure through it. The credential constructor tries the OraOLEDB provider first and opens
 * again with MSDAORA when the error names that provider. A static path reads the registry to
 * locate the client home and its TNSNAMES.ORA, then pulls the alias names out of that file.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace Common;

/// <summary>
///     Banco de Dados Oracle
/// </summary>
public class Oracle : IDisposable
{
    /// <summary>
    /// Opened by a constructor and shared by every query method. Dispose closes it and sets it to
    /// null, so members used after Dispose have no connection.
    /// </summary>
    private OleDbConnection _connection;
    private readonly string _server;
    private readonly string _user;
    private readonly string _password;

    /// <summary>
    ///     Server
    /// </summary>
    public string Server => _server;

    /// <summary>
    ///     User
    /// </summary>
    public string User => _user;

    /// <summary>
    ///     Password
    /// </summary>
    public string Password => _password;

    /// <summary>
    ///     Inicializa uma nova instancia
    /// </summary>
    /// <param name="tns">Conexao TNS de dor o oracle</param>
    /// <param name="user">Usuario de Conexão</param>
    /// <param name="password">Senha de Conexão</param>
    public Oracle(string tns, string user, string password)
    {
        // oraoledb.oracle
        var needsSecondTry = false;

        try
        {
            // The using statement captures the field's value before the assignment inside it,
            // which is null here, so nothing is disposed at the end of the block and the newly
            // opened connection stays open.
            using (_connection)
            {
                var connection = "Provider=OraOLEDB.Oracle.1;Data Source=" + tns + ";User Id=" + user + ";Password=" +
                                 password + ";";
                _connection = new OleDbConnection(connection);
                _connection.Open();
            }
        }
        catch (Exception ex)
        {
            // Falls back to MSDAORA only when the error message mentions the OraOLEDB provider,
            // compared case-insensitively. Any other failure is rethrown as a plain Exception with
            // the same message and the original as inner exception.
            if (ex.Message.ToLower().IndexOf("OraOLEDB.Oracle.1".ToLower()) > -1)
                needsSecondTry = true;
            else
                throw new Exception(ex.Message, ex);
        }

        // Here the using captures the connection object whose Open failed and disposes it at the
        // end of the block. The new MSDAORA connection stays assigned and open, and if it cannot
        // open either, that exception propagates from the constructor.
        if (needsSecondTry)
            using (_connection)
            {
                var connection = "Provider=MSDAORA.1;Data Source=" + tns + ";User Id=" + user + ";Password=" +
                                 password + ";";
                _connection = new OleDbConnection(connection);
                _connection.Open();
            }

        // Assigned only after a connection, through either provider, has opened.
        _server = tns;
        _user = user;
        _password = password;
    }

    /// <summary>
    ///     Procedimento de inicilização
    /// </summary>
    /// <param name="connectionString">Cadeia de conexão OLEDB</param>
    public Oracle(string connectionString)
    {
        // The field is null on entry, so the using disposes nothing and the connection opened from
        // the caller's string stays open.
        using (_connection)
        {
            _connection = new OleDbConnection(connectionString);
            _connection.Open();
        }
    }

    /// <summary>
    ///     Executa uma SQL no Oracle
    /// </summary>
    /// <param name="sql">SQL</param>
    /// <returns>Retorna um <see cref="DataTable" /> com os dados solicitados</returns>
    public DataTable Read(string sql)
    {
        return Read(sql, false);
    }

    /// <summary>
    ///     Executa uma SQL no Oracle
    /// </summary>
    /// <param name="sql">SQL</param>
    /// <param name="fillSchema">True when you want to load schemma, default is false</param>
    /// <returns></returns>
    public DataTable Read(string sql, bool fillSchema)
    {
        var data = new DataTable();
        OleDbDataAdapter adapter = null;

        try
        {
            adapter = new OleDbDataAdapter(sql, _connection);
            // Fill loads all rows first. When requested, FillSchema then applies key and column
            // metadata to the same table.
            adapter.Fill(data);

            if (fillSchema)
                adapter.FillSchema(data, SchemaType.Mapped);
        }
        catch (Exception ex)
        {
            // Errors that mention CheckNotAllowNull, or whose message contains "has null values in
            // it", are swallowed, and the table is returned with whatever rows were loaded. Every
            // other error disposes the table and is rethrown with the same message.
            if (ex.ToString().IndexOf("CheckNotAllowNull") <= 0 && !ex.Message.Contains("has null values in it"))
            {
                data?.Dispose();

                throw new Exception(ex.Message, ex);
            }
        }
        finally
        {
            adapter?.Dispose();
        }

        return data;
    }

    /// <summary>
    ///     Retorna um DataReader
    /// </summary>
    /// <param name="sql">sql</param>
    /// <returns>Retorna um DataReader</returns>
    public OleDbDataReader Reader(string sql)
    {
        // The reader runs on the shared connection, so the caller must close it when done.
        using (var command = new OleDbCommand(sql, _connection))
        {
            return command.ExecuteReader();
        }
    }

    /// <summary>
    ///     Executa uma SQL no Oracle
    /// </summary>
    /// <param name="sql">SQL</param>
    /// <returns>-1 caso nao consiga executar, 0 caso nao tenha afetado linhas e 1 ou mais caso ok</returns>
    public int Write(string sql)
    {
        var rtn = 0;

        // If this statement throws, the commit below never runs and the exception reaches the
        // caller.
        using (var command = new OleDbCommand(sql, _connection))
        {
            rtn = command.ExecuteNonQuery();
        }

        // A separate commit statement follows every write, so each call to Write is committed on
        // its own. For example, an UPDATE touching 3 rows is committed and then returns 3.
        using (var command = new OleDbCommand("commit", _connection))
        {
            command.ExecuteNonQuery();
        }

        return rtn;
    }

    /// <summary>
    ///     Executa uma procedure no oracle
    /// </summary>
    /// <param name="procedureName">nome da procedure</param>
    /// <param name="parameters">parametros da procedure, se nao tiver deixar como nulo</param>
    public void ExecutePLSqlProcedure(string procedureName, ArrayList parameters)
    {
        using (var command = new OleDbCommand(procedureName, _connection))
        {
            command.CommandType = CommandType.StoredProcedure;

            // Each element must be an OleDbParameter, or the foreach cast throws. Parameters are
            // added in list order.
            if (parameters != null)
                foreach (OleDbParameter parameter in parameters)
                    command.Parameters.Add(parameter);

            command.ExecuteNonQuery();
        }
    }

    /// <summary>
    ///     Obtem a lista de views dado um schema
    /// </summary>
    /// <returns>Lista de Views do DataBase de um schema</returns>
    public ArrayList GetViews()
    {
        return GetViews(null);
    }

    /// <summary>
    ///     Obtem a lista de views dado um schema
    /// </summary>
    /// <param name="schema">Schema que se deseja listar</param>
    /// <returns>Lista de Views do DataBase de um schema</returns>
    public ArrayList GetViews(string schema)
    {
        // Two restriction slots in the order catalog, then schema. A null slot applies no filter,
        // so an empty schema lists views from every schema.
        var restrictions = new string[2];
        ArrayList views = null;

        if (!string.IsNullOrEmpty(schema))
            restrictions[1] = schema;

        using (var dtView = _connection.GetSchema("Views", restrictions))
        {
            // When no views match, the method returns null, not an empty list, so callers must
            // check for null.
            if (dtView.Rows.Count > 0)
            {
                views = new ArrayList();
                foreach (DataRow dr in dtView.Rows) views.Add(dr["TABLE_NAME"].ToString());
            }
        }

        return views;
    }

    /// <summary>
    ///     Obtem a lista de tables dado um schema
    /// </summary>
    /// <param name="schema">Schema que se deseja listar</param>
    /// <returns>Lista de Tables do DataBase de um schema</returns>
    public ArrayList GetTables(string schema)
    {
        var restrictions = new string[4];
        ArrayList tables = null;

        if (!string.IsNullOrEmpty(schema))
            restrictions[1] = schema;

        // The fourth restriction is the table type. Setting it to "TABLE" leaves out views and
        // system objects. As with GetViews, no matches return null.
        restrictions[3] = "TABLE";

        using (var dtView = _connection.GetSchema("Tables", restrictions))
        {
            if (dtView.Rows.Count > 0)
            {
                tables = new ArrayList();
                foreach (DataRow dr in dtView.Rows) tables.Add(dr["TABLE_NAME"].ToString());
            }
        }

        return tables;
    }

    /// <summary>
    ///     A conexão atual
    /// </summary>
    public OleDbConnection Connection => _connection;

    /// <summary>
    ///     Libera os recursos
    /// </summary>
    public void Dispose()
    {
        try
        {
            // Setting the field to null makes repeated Dispose calls do nothing. Errors from Close
            // are ignored so that the finalizer cannot throw.
            _connection?.Close();

            _connection = null;
        }
        catch (Exception)
        {
            //nothing to do
        }
        finally
        {
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    ///     Método chamado pelo GC.Dispose
    /// </summary>
    ~Oracle()
    {
        // Runs only when Dispose was never called, because Dispose suppresses finalization.
        Dispose();
    }

    /// <summary>
    ///     Retotna o caminho do ora home
    /// </summary>
    /// <returns>Retotna o caminho do ora home</returns>
    private static string GetOracleHome()
    {
        var rk = Registry.LocalMachine;

        // Versão 32 bits rodando no windows 32
        // HKEY_LOCAL_MACHINE\SOFTWARE\ORACLE
        // VOBHOME2.0		REG_SZ C:\oracle\product\ebs_clme
        using var oracleKey = rk.OpenSubKey(@"SOFTWARE\ORACLE");
        if (oracleKey != null)
        {
            // The VOBHOME2.0 value under SOFTWARE\ORACLE is checked first, and if it is present
            // its text is used as the home path.
            var result = oracleKey.GetValue("VOBHOME2.0");
            if (result != null) return result.ToString();
        }

        // Versão 64 bits rodando no windows 64
        // HKEY_LOCAL_MACHINE\SOFTWARE\ORACLE\ALL_HOMES										
        // LAST_HOME		REG_SZ  2
        using var allHomesKey = rk.OpenSubKey(@"SOFTWARE\ORACLE\ALL_HOMES");
        if (allHomesKey != null)
        {
            var lastHomeID = string.Empty;

            var lastHome = allHomesKey.GetValue("LAST_HOME");

            if (lastHome != null)
            {
                // LAST_HOME holds a number that selects the home key. A value of 2, for example,
                // reads ORACLE_HOME from SOFTWARE\ORACLE\HOME2.
                lastHomeID = lastHome.ToString();

                // IF LAST_HOME != NULL
                // HKEY_LOCAL_MACHINE\SOFTWARE\ORACLE\HOME2... 
                // ORACLE_HOME REG_SZ C:\oracle\product\11.1.0\ebs_crde
                using var homeKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ORACLE\HOME" + lastHomeID);
                var result = homeKey?.GetValue("ORACLE_HOME");

                if (result != null)
                    return result.ToString();
            }
        }

        // Returns null when neither registry layout yields a home.
        return null;
    }


    /// <summary>
    ///     verifica o tnsnames.ora
    /// </summary>
    /// <returns>Reteorna o caminho do ora home</returns>
    private static string GetTnsNamesOracleFilePath()
    {
        string file = null;
        var oraHome = GetOracleHome();

        // The first candidate is <home>\NETWORK\ADMIN\TNSNAMES.ORA, returned straight away if it
        // exists.
        if (!string.IsNullOrEmpty(oraHome)) file = Path.Combine(oraHome, @"NETWORK\ADMIN\TNSNAMES.ORA");

        if (string.IsNullOrEmpty(file) || !File.Exists(file))
        {
            var rk = Registry.LocalMachine;

            // Versão 32 bits rodando no windows 32 (já feito)
            // Versão 64 bits rodando no windows 64 (já feito)

            // Versão 64 bits rodando no windows 32
            // Busca pela chave KEY_"NOME_CLIENT_ORACLE"
            // TNS_ADMIN REG_EXPAND_SZ C:\oracle\ora92\NETWORK\ADMIN; C:\oracle\ora31\NETWORK\ADMIN; C:\ORACLE\ORA121\NETWORK\ADMIN
            using var oracleKey = rk.OpenSubKey(@"SOFTWARE\ORACLE");
            var rootKeys = oracleKey.GetSubKeyNames();

            // Scans the subkeys of SOFTWARE\ORACLE whose names start with "key_ora",
            // case-insensitive. The first TNS_ADMIN folder found that contains TNSNAMES.ORA wins.
            for (var i = 0; i <= rootKeys.GetUpperBound(0); i++)
                if (rootKeys[i].ToLower().StartsWith("key_ora"))
                {
                    using var clientKey = oracleKey.OpenSubKey(rootKeys[i]);
                    var result = clientKey.GetValue("TNS_ADMIN");
                    if (result != null)
                    {
                        // TNS_ADMIN may list several folders separated by semicolons
                        foreach (var path in result.ToString().Split(';'))
                            if (File.Exists(Path.Combine(path.Trim(), "TNSNAMES.ORA")))
                            {
                                file = Path.Combine(path.Trim(), "TNSNAMES.ORA");
                                return file;
                            }
                    }
                }

            // Versão 32 bits rodando no windows 64
            // NET80/ADMIN/TNSNAMES.ORA
            if (!string.IsNullOrEmpty(oraHome) &&
                File.Exists(Path.Combine(oraHome, @"NET80\ADMIN\TNSNAMES.ORA")))
            {
                file = Path.Combine(oraHome, @"NET80\ADMIN\TNSNAMES.ORA");
                return file;
            }
        }
        else
        {
            return file;
        }

        // This path may be null or may point to a file that does not exist. GetTnsNames checks
        // that the file exists before reading it.
        return file;
    }

    /// <summary>
    ///     Obtem os TNS´s cadastros no TNSNAMES.ORA do client de oracle instalado
    /// </summary>
    /// <returns>coleção dos tns</returns>
    public static ArrayList GetTnsNames()
    {
        var ar = new ArrayList();
        // Matches a newline, optional spaces, one character other than "(", and then the rest of
        // the alias, followed by "=" and "(". That single character takes the alias's first
        // letter. For example, "\nORCL = (DESCRIPTION" matches "\nORCL = (".
        var pattern = @"[\n][\s]*[^\(][a-zA-Z0-9_.]+[\s]*=[\s]*\(";

        string file = null;

        try
        {
            // A failure anywhere in the registry lookup leaves file null, so the method returns an
            // empty list and does not throw.
            file = GetTnsNamesOracleFilePath();
        }
        catch (Exception)
        {
            // ignored
        }

        if (!string.IsNullOrEmpty(file))
            try
            {
                var fileInfo = new FileInfo(file);

                if (fileInfo.Exists && fileInfo.Length > 0)
                {
                    var matches = Regex.Matches(
                        "\n" + My.MyProject.Computer.FileSystem.ReadAllText(fileInfo.FullName), pattern);
                    for (var index = 0; index < matches.Count; index++)
                    {
                        var value = matches[index].Value.Trim();
                        // The pattern always contains "=", so a delimiter is always found. For
                        // example, in "ORCL = (" the first space is at index 4, which gives
                        // "ORCL". In "ORCL=(" the "=" at index 4 gives the same result.
                        var end = value.IndexOfAny(new[] { ' ', '\t', '\r', '\n', '=' });
                        ar.Add(value.Substring(0, end));
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }

        // An empty list means no client home was found, the file was missing or empty, or reading
        // it failed.
        return ar;
    }
}
