/*
 * Builds SQL statement text from clause fragments and runs it against SQL Server. A Query owns one
 * builder object per clause. Callers push fragments through write-only properties, and CreateQuery
 * asks each builder for its text in a fixed order, skipping empty clauses and joining the rest
 * with blanks. DatabaseQuery joins the text of every Query in m_Queries with semicolons into one
 * batch and fills a DataSet from it. On failure it asks the user whether to retry once with a
 * longer timeout. Fragments are pasted in verbatim, with no quoting or escaping.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Collections.Generic;

namespace DiversityDatabaseQuery
{
    #region Query class

    /// <summary>
    /// Summary Description for Query.
    /// Example: SELECT Top 10 User_ID, User_Name, User_Account FROM Users
    /// </summary>
    class Query
    {
        /// <summary>
        /// Each assignment appends one more item instead of replacing the last one. The setter-only
        /// properties cannot be read back.
        /// </summary>
        public string SelectAddOption { set { m_Select.m_Options.Add(value); } }
        public string SelectAddElement { set { m_Select.m_Elements.Add(value); } }

        /// <summary>
        /// Expects an array of at least two items, name then alias; QueryFrom.From indexes both.
        /// </summary>
        public string[] FromAddTable { set { m_From.m_Tables.Add(value); } }

        /// <summary>
        /// Replaces any earlier operator; the one value joins every pair of adjacent WHERE
        /// operations.
        /// </summary>
        public string WhereAddOperator { set { m_Where.m_Operator = value; } }
        /// <summary>
        /// Expects three items (element, comparison operator, value), all indexed by
        /// QueryWhere.Where.
        /// </summary>
        public string[] WhereAddOperation { set { m_Where.m_Operations.Add(value); } }

        /// <summary>
        /// Expects two items, element then sort option such as ASC or DESC.
        /// </summary>
        public string[] OrderByAddOrder { set { m_OrderBy.m_Orders.Add(value); } }

        /// <summary>
        /// Expects two items, variable then data type.
        /// </summary>
        public string[] DeclareAddDeclaration { set { m_Declare.m_Declarations.Add(value); } }

		/// <summary>
		/// Expects three items: target, assignment operator, value.
		/// </summary>
		public string[] SetAddAssignment { set { m_Set.m_Assignments.Add(value); } }

		/// <summary>
		/// The table is only written out when at least one assignment has been added.
		/// </summary>
		public string InsertIntoAddTable			{set{m_InsertInto.m_Table = value;}}
		/// <summary>
		/// Expects two items, column then value; columns and values are emitted as two parallel
		/// lists.
		/// </summary>
		public string[] InsertIntoAddAssignment		{set{m_InsertInto.m_Assignments.Add(value);}}

		public string UpdateAddTable				{set{m_Update.m_Table = value;}}

		public string DeleteAddTable				{set{m_Delete.m_Table = value;}}

		private const string StrBlank = " ";
		private const string StrComma = ",";
		/// <summary>
		/// The clause order is fixed regardless of the order properties were set. Example:
		/// UpdateAddTable "Users", SetAddAssignment {"Name","=","'x'"} and WhereAddOperation
		/// {"ID","=","1"} give "UPDATE Users SET Name = 'x' WHERE ID = 1".
		/// </summary>
		internal string CreateQuery()
		{
			string str = string.Empty;
			string strBuffer = string.Empty;
			char[] charsTrim = new char[] { StrBlank[0] };

			if ((strBuffer = m_Declare.Declare()) != string.Empty) str += strBuffer + StrBlank;
			if ((strBuffer = m_Update.Update()) != string.Empty) str += strBuffer + StrBlank;
			if ((strBuffer = m_Delete.Delete()) != string.Empty) str += strBuffer + StrBlank;
			if ((strBuffer = m_Set.Set()) != string.Empty) str += strBuffer + StrBlank;

            if ((strBuffer = m_Select.Select()) != string.Empty) str += strBuffer + StrBlank;
            if ((strBuffer = m_From.From()) != string.Empty) str += strBuffer + StrBlank;
            if ((strBuffer = m_Where.Where()) != string.Empty) str += strBuffer + StrBlank;
            if ((strBuffer = m_OrderBy.OrderBy()) != string.Empty) str += strBuffer + StrBlank;
			if((strBuffer = m_InsertInto.InsertInto()) != string.Empty) str += strBuffer + StrBlank;

			// Removes the blank left after the last clause; yields an empty string when no clause
			// has content.
			str = str.TrimEnd(charsTrim);
			return str;
		}
        #region Member Data

        /// <summary>
        /// Nothing ever clears these lists, so reusing a Query keeps adding to the fragments
        /// already present.
        /// </summary>
        internal QuerySelect m_Select = new QuerySelect();
        internal QueryFrom m_From = new QueryFrom();
        internal QueryWhere m_Where = new QueryWhere();
        internal QueryOrderBy m_OrderBy = new QueryOrderBy();
        internal QueryDeclare m_Declare = new QueryDeclare();
        internal QuerySet m_Set = new QuerySet();
       
		internal QueryInsertInto m_InsertInto = new QueryInsertInto();
		
		internal QueryUpdate m_Update = new QueryUpdate();
		internal QueryDelete m_Delete = new QueryDelete();

        #endregion
    }

    #endregion

    #region QuerySelect

    internal class QuerySelect
    {
        private const string StrSelect = "SELECT";
        private const string StrBlank = " ";
        private const string StrComma = ",";
        /// <summary>
        /// Options are separated by blanks only, while each element is followed by a comma.
        /// Example: option "TOP 10" and elements "User_ID", "User_Name" give "SELECT TOP 10
        /// User_ID, User_Name". Options alone give just "SELECT DISTINCT".
        /// </summary>
        internal string Select()
        {
            if (m_Options.Count == 0 && m_Elements.Count == 0) return string.Empty;

            char[] charsTrim = new char[] { StrComma[0] };
            string str = StrSelect;
            foreach (string strOption in m_Options)
            {
                str += StrBlank; str += strOption;
            }
            foreach (string strElement in m_Elements)
            {
                str += StrBlank; str += strElement; str += StrComma;
            }
            // TrimEnd strips every trailing comma, including any that ends the last element
            // itself.
            str = str.TrimEnd(charsTrim);
            return str;
        }
        internal List<string> m_Options = new List<string>();    // as DISTINCT, TOP 10

        internal List<string> m_Elements = new List<string>();	// as Gender, COUNT(Population), ....
    }

    #endregion

    #region QueryFrom

    internal class QueryFrom
    {
        private const string StrFrom = "FROM";
        private const string StrBlank = " ";
        private const string StrComma = ",";
        /// <summary>
        /// Each table becomes "name alias," and the final comma is trimmed. Example: {"Users","u"}
        /// and {"Groups","g"} give "FROM Users u, Groups g".
        /// </summary>
        internal string From()
        {
            if (m_Tables.Count == 0) return string.Empty;

            char[] charsTrim = new char[] { StrComma[0] };
            string str = StrFrom;
            foreach (string[] strTable in m_Tables)
            {
                str += StrBlank; str += strTable[0]; str += StrBlank; str += strTable[1]; str += StrComma;
            }
            str = str.TrimEnd(charsTrim);
            return str;
        }
        internal List<string[]> m_Tables = new List<string[]>();    // R=Name, S=Alias
    }

    #endregion

    #region QueryWhere

    internal class QueryWhere
    {
        private const string StrWhere = "WHERE";
        private const string StrBlank = " ";
        private const string StrComma = ",";
        /// <summary>
        /// The operator goes after every operation except the last. Example: {"A","=","1"},
        /// {"B","&gt;","2"} with AND give "WHERE A = 1 AND B &gt; 2".
        /// </summary>
        internal string Where()
        {
            if (m_Operations.Count == 0) return string.Empty;

            string str = StrWhere;
            foreach (string[] strOperation in m_Operations)
            {
                str += StrBlank; str += strOperation[0]; str += StrBlank; str += strOperation[1];
                str += StrBlank; str += strOperation[2];
                // The last operation is found by array reference comparison, not by comparing
                // contents.
                if (strOperation != m_Operations[m_Operations.Count - 1])
                {
                    str += StrBlank; str += m_Operator;
                }
            }
            return str;
        }
        internal string m_Operator = string.Empty;          // AND, OR
        internal List<string[]> m_Operations = new List<string[]>();   // X=Element, x=Operator, C=Value
    }

    #endregion

    #region QueryOrderBy

    internal class QueryOrderBy
    {
        private const string StrOrderBy = "ORDER BY";
        private const string StrBlank = " ";
        private const string StrComma = ",";
        /// <summary>
        /// Example: {"Name","ASC"} and {"ID","DESC"} give "ORDER BY Name ASC, ID DESC".
        /// </summary>
        internal string OrderBy()
        {
            if (m_Orders.Count == 0) return string.Empty;

            char[] charsTrim = new char[] { StrComma[0] };
            string str = StrOrderBy;
            foreach (string[] strOrder in m_Orders)
            {
                str += StrBlank; str += strOrder[0]; str += StrBlank; str += strOrder[1]; str += StrComma;
            }
            str = str.TrimEnd(charsTrim);
            return str;
        }
        internal List<string[]> m_Orders = new List<string[]>();   // E=Element, C=Option
    }

    #endregion

    #region QueryDeclare

    internal class QueryDeclare
    {
        private const string StrDeclare = "DECLARE";
        private const string StrBlank = " ";
        private const string StrComma = ",";
        internal string Declare()
        {
            if (m_Declarations.Count == 0) return string.Empty;

            char[] charsTrim = new char[] { StrComma[0] };
            string str = StrDeclare;
            foreach (string[] strDeclaration in m_Declarations)
            {
                str += StrBlank; str += strDeclaration[0]; str += StrBlank; str += strDeclaration[1]; str += StrComma;
            }
            str = str.TrimEnd(charsTrim);
            return str;
        }
        internal List<string[]> m_Declarations = new List<string[]>();   // V=Variable, T=DateType
    }

    #endregion
    #region QuerySet

    internal class QuerySet
    {
        private const string StrSet = "SET";
        private const string StrBlank = " ";
        private const string StrComma = ",";
        /// <summary>
        /// Example: {"Name","=","'x'"} and {"Age","=","3"} give "SET Name = 'x', Age = 3".
        /// </summary>
        internal string Set()
        {
            if (m_Assignments.Count == 0) return string.Empty;

            char[] charsTrim = new char[] { StrComma[0] };
            string str = StrSet;
            foreach (string[] strAssignment in m_Assignments)
            {
                str += StrBlank; str += strAssignment[0]; str += StrBlank; str += strAssignment[1]; str += StrBlank; str += strAssignment[2]; str += StrComma;
            }
            str = str.TrimEnd(charsTrim);
            return str;
        }
        internal List<string[]> m_Assignments = new List<string[]>();   // T=Target, A=Assignment, V=Value
    }

    #endregion
    #region QueryInsertInto

    internal class QueryInsertInto
    {
        private const string StrInsertInto = "INSERT INTO";
        private const string StrValues = "VALUES";
        private const string StrBlank = " ";
        private const string StrOpen = "(";
        private const string StrClose = ")";
        private const string StrComma = ",";
        /// <summary>
        /// Emits the column list, then the value list, in the same order. Example: table "Users"
        /// with {"Name","'x'"} and {"Age","3"} gives "INSERT INTO Users (Name,Age) VALUES ('x',3)",
        /// with no blanks after the commas. The table is written even when it is empty.
        /// </summary>
        internal string InsertInto()
        {
            if (m_Assignments.Count == 0) return string.Empty;

            char[] charsTrim = new char[] { StrComma[0] };
            string str = StrInsertInto;
            str += StrBlank;
            str += m_Table;
            str += StrBlank;
            str += StrOpen;
            foreach (string[] strAssignment in m_Assignments)
            {
				str += strAssignment[0];
                str += StrComma;
            }
            // The trailing comma must go before the closing parenthesis is added; the same is done
            // for the value list.
            str = str.TrimEnd(charsTrim);
            str += StrClose;
            str += StrBlank;
			str += StrValues;
			str += StrBlank;
            str += StrOpen;
            foreach (string[] strAssignment in m_Assignments)
            {
				str += strAssignment[1];
                str += StrComma;
            }
            str = str.TrimEnd(charsTrim);
            str += StrClose;
            return str;
        }
		internal string m_Table = string.Empty;   
        internal List<string[]> m_Assignments = new List<string[]>();   // C=Column, V=Value
    }

    #endregion
    #region QueryUpdate

    internal class QueryUpdate
    {
        private const string StrUpdate = "UPDATE";
        private const string StrBlank = " ";
        /// <summary>
        /// An empty table means no UPDATE clause, so CreateQuery skips it.
        /// </summary>
        internal string Update()
        {
            if (m_Table == string.Empty) return string.Empty;

            return StrUpdate + StrBlank + m_Table;
        }
		internal string m_Table = string.Empty;   
    }

    #endregion
	#region QueryDelete

    internal class QueryDelete
    {
        private const string StrDelete = "DELETE";
        private const string StrBlank = " ";
        /// <summary>
        /// Emitted ahead of SET, SELECT, FROM and WHERE, so a WHERE clause added to the same Query
        /// follows it, e.g. "DELETE Users WHERE ID = 1".
        /// </summary>
        internal string Delete()
        {
            if (m_Table == string.Empty) return string.Empty;

            return StrDelete + StrBlank + m_Table;
		}
		internal string m_Table = string.Empty;   
    }

    #endregion

    #region DatabaseQuery

    class DatabaseQuery
    {
        /// <summary>
        /// Static, so all instances share it; WLine opens it and closes it again within each call.
        /// </summary>
        private static StreamWriter m_SW;
        public string ConnectionString { get { return m_ConnectionString; } set { m_ConnectionString = value; } }		// Connection string
        /// <summary>
        /// Seconds passed to SqlCommand.CommandTimeout. Query(string) resets it to 30 after every
        /// call, so it must be set again before each query that needs a different value.
        /// </summary>
        public int QueryTimeout { set { m_QueryTimeout = value; } }

        private string m_ConnectionString = string.Empty;
        /// <summary>
        /// Each Query becomes one statement of the batch sent by Query().
        /// </summary>
        internal List<Query> m_Queries = new List<Query>();
        
        internal int m_QueryTimeout = 30;
        private const string StrSemicolon = ";";
        public DatabaseQuery(string connectionString)
        {
            m_ConnectionString = connectionString;
        }

        /// <summary>
        /// Statements are joined with ";" into one command. A batch with several SELECTs fills one
        /// DataSet table per result set.
        /// </summary>
        public DataSet Query()
        {
            string str = string.Empty;
            char[] charsTrim = new char[] { StrSemicolon[0] };

            foreach (Query query in m_Queries)
            {
                str += query.CreateQuery();
                str += StrSemicolon;
            }
            // Removes trailing semicolons, including the one added after the last statement.
            str = str.TrimEnd(charsTrim);
            return Query(str);
        }

        /// <summary>
        /// SqlDataAdapter.Fill opens and closes the connection itself, so no explicit Open is
        /// needed.
        /// </summary>
        public DataSet Query(string queryString)
        {
            DataSet DataSetQuery = new DataSet();
            bool bRetry = false;
            try
            {
                using (SqlConnection SqlConnectionQuery = new SqlConnection(m_ConnectionString))
                {
                    SqlDataAdapter SqlDataAdapterQuery = new SqlDataAdapter();
                    SqlDataAdapterQuery.SelectCommand = new SqlCommand(queryString, SqlConnectionQuery);
                    SqlDataAdapterQuery.SelectCommand.CommandTimeout = m_QueryTimeout;
                    SqlDataAdapterQuery.Fill(DataSetQuery);
                }
            }
            catch (System.Exception ex)
            {
                // Replace turns literal backslash-r-backslash-n sequences in the resource text
                // into real line breaks. Answering Yes schedules one retry.
                if (System.Windows.MessageBox.Show(DiversityGazetteer.Properties.Resources.ErrDatabaseQuery + ex.Message + DiversityGazetteer.Properties.Resources.StrTryQueryAgain.Replace(@"\r\n", "\r\n"),
                        DiversityGazetteer.Properties.Resources.ErrCaption, System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
                {
                    bRetry = true;
                }
            }
            finally
            {
                // The finally block runs after success as well as failure, so the timeout reset to
                // 30 happens every call. The retry timeout is the old value plus 300, e.g. 30
                // becomes 330 seconds.
                int iQueryTimeout = m_QueryTimeout + 300;
                m_QueryTimeout = 30;
                if (bRetry)
                {
                    try
                    {
                        // A new DataSet discards anything the failed attempt may have filled.
                        DataSetQuery = new DataSet();
                        using (SqlConnection SqlConnectionQuery = new SqlConnection(m_ConnectionString))
                        {
                            SqlDataAdapter SqlDataAdapterQuery = new SqlDataAdapter();
                            SqlDataAdapterQuery.SelectCommand = new SqlCommand(queryString, SqlConnectionQuery);
                            SqlDataAdapterQuery.SelectCommand.CommandTimeout = iQueryTimeout;
                            SqlDataAdapterQuery.Fill(DataSetQuery);
                        }
                    }
                    catch(System.Exception ex)
                    {
                        // A second failure is only reported; there is no further retry.
                        System.Windows.MessageBox.Show(DiversityGazetteer.Properties.Resources.ErrDatabaseQuery + ex.Message,
                            DiversityGazetteer.Properties.Resources.ErrCaption);
                    }
                }
            }
            // After a failure without a successful retry, this holds whatever the failed attempt
            // left, often no tables.
            return DataSetQuery;
        }

        /// <summary>
        /// Tests the string passed in, not m_ConnectionString. Any exception from constructing or
        /// opening the connection yields false.
        /// </summary>
        public bool CheckConnection(string connectionString)
        {
            try
            {
                SqlConnection sqlConnection = new SqlConnection(connectionString);
                sqlConnection.Open();
                sqlConnection.Close();
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Appends one line to Debug.txt in a fixed directory. The writer is created and closed
        /// within the same call, and any exception is swallowed.
        /// </summary>
        public void WLine(string str)
        {
            string strDir = @"C:\Test\";
            try
            {
                if (m_SW == null) m_SW = new StreamWriter(strDir + @"Debug.txt", true);
                if(m_SW != null)m_SW.WriteLine(str);
                return;
            }
            catch 
            {
                return;
            }
            finally
            {
                // Closing and nulling here makes the next call reopen the file in append mode.
                if (m_SW != null) m_SW.Close();
                m_SW = null;
            }
        }
    }

    #endregion
}
