/*
 * Checks a SQL Server database for a module-version table and a version stored procedure, and
 * installs either one from a SQL script embedded in the assembly. Each presence property runs a
 * COUNT query through App.DbConnection and treats any count above zero as present. Each create
 * method loads its script through EmbeddedResourceUtility, throws when the text is null or empty,
 * and passes it to ExecuteScript, which picks a path by whether the script mentions commit or
 * rollback.
 */
using System;
using System.Data.SqlClient;
using Syteto.SQLTester.Utility;

namespace Syteto.SQLTester.DataModel
{
    public class Database
    {
        public Database()
        {
        }

		/// <summary>
		/// Returns true if the DB version table is present, false otherwise.
		/// </summary>
		public Boolean IsModulesVersionTablePresent
		{
			get 
			{ 
				// Only TABLE_NAME is matched, so a DBModuleVersion table in any schema counts as
				// present.
				String sql = @"SELECT COUNT(*) AS [Cnt] FROM [INFORMATION_SCHEMA].[tables] WHERE [TABLE_NAME] = 'DBModuleVersion'";
				int cnt = App.DbConnection.GetSingleValueInt(sql, "Cnt");
				return (cnt > 0);
			}
		}
		
		/// <summary>
		/// Returns true if the DB stored-procedure that checks version number and listing is present or not.
		/// </summary>
		public Boolean IsModuleCheckStoredProcedurePresent
		{
			get 
			{ 
				// OBJECTPROPERTY narrows the match to procedures, so a non-procedure object named
				// dbo.GetDBModuleVersion gives a count of 0.
				String sql = @"SELECT COUNT(*) AS [Cnt] FROM dbo.sysobjects WHERE id = object_id(N'[dbo].[GetDBModuleVersion]') AND OBJECTPROPERTY(id, N'IsProcedure') = 1";
				int cnt = App.DbConnection.GetSingleValueInt(sql, "Cnt");
				return (cnt > 0);
			}
		}

		public void CreateModulesVersionTable()
		{
			// GetEmbeddedResourceText returns null when no manifest resource has this exact name,
			// which the check below turns into an exception.
			String text = EmbeddedResourceUtility.GetEmbeddedResourceText( "Syteto.SqlScriptor.Resources.CreateDBModuleVersionTable.sql");
			if(String.IsNullOrEmpty(text))
			{
				throw new Exception("This application is broken.\nIt is missing embedded resource named 'Syteto.SqlScriptor.Resources.CreateDBModuleVersionTable.sql' from it.\n\nPlease see one of software developers who can fix it for you.");
			}
			ExecuteScript(text);
		}		
		
		public void CreateModuleCheckStoredProcedure()
		{
			String text = EmbeddedResourceUtility.GetEmbeddedResourceText( "Syteto.SqlScriptor.Resources.CreateDBModuleStoredProcedures.sql");
			if(String.IsNullOrEmpty(text))
			{
				throw new Exception("This application is broken.\nIt is missing embedded resource named 'Syteto.SqlScriptor.Resources.CreateDBModuleStoredProcedures.sql' from it.\n\nPlease see one of software developers who can fix it for you.");
			}
			ExecuteScript(text);
		}

		public void ExecuteScript(String script)
		{
			// A null or empty script does nothing and raises no error.
			if(String.IsNullOrEmpty(script)) { return; }
			// Lowering first lets COMMIT, Commit and commit all match; the match is by substring
			// anywhere in the text, including comments and identifiers.
			var loweredScript = script.ToLowerInvariant();
			if(loweredScript.IndexOf("commit") >= 0 || loweredScript.IndexOf("rollback") >= 0)
			{
				ExecuteScriptNonTransaction(script);
			}
			else
			{
				ExecuteScriptInTransaction(script);
			}
		}
		
		private void ExecuteScriptInTransaction(String script)
		{
		}
		
		private void ExecuteScriptNonTransaction(String script)
		{			
		}
    }
}
