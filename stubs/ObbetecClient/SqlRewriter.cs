// Part of the stand-in for the Obbetec client library (Obbetec.Data.ObbetecClient): turns the
// statements the Obbetec Server Manager sends into PostgreSQL statements for the stand-in server
// (stubs/obbetec-server, stubs/system.sql). Text inside quotes is left alone.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;

namespace Obbetec.Data.ObbetecClient
{
	/// <summary>
	/// Builds one NpgsqlCommand from an Obbetec statement: a leading "use DB" puts that schema
	/// first on the search path; create/alter table, create procedure, EXEC, gen stats,
	/// create/drop database and alter cluster are translated; anything else goes as it is.
	/// The statements are sent together, so they succeed or fail as one.
	/// </summary>
	internal class SqlRewriter
	{
		const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
		const string Name = @"(?:""(?:[^""]|"""")*""|[\w$]+)(?:\.(?:""(?:[^""]|"""")*""|[\w$]+))?";

		static readonly Regex UseRe = new Regex(@"^\s*use\s+(" + Name + @"|\[(?:[^\]]|\]\])*\])(?=[\s;]|$)\s*;?", Options);
		static readonly Regex ProcedureRe = new Regex(@"^\s*create\s+procedure\s+(" + Name + @"|\[[^\]]*\])\s*(?:\(\s*\))?\s*begin\b(.*)\bend\s*;?\s*$", Options);
		static readonly Regex TemplateBodyRe = new Regex(@"^\r?\n\t--\r?\n(.*?)\r?\n\t--\r?\n$", RegexOptions.Singleline);
		static readonly Regex CreateTableRe = new Regex(@"^\s*create\s+table\s+(" + Name + @")\s*\((.*)\)\s*;?\s*$", Options);
		static readonly Regex AlterTableRe = new Regex(@"^\s*alter\s+table\s+(" + Name + @")\s*\((.*)\)\s*;?\s*$", Options);
		static readonly Regex GenStatsRe = new Regex(@"^\s*gen\s+stats\s+for\s+table\s+(" + Name + @")\s*;?\s*$", Options);
		static readonly Regex DatabaseRe = new Regex(@"^\s*(create|drop)\s+database\s+(" + Name + @")\s*;?\s*$", Options);
		static readonly Regex ExecRe = new Regex(@"^\s*exec(?:ute)?\s+(" + Name + @")\s*(.*?)\s*;?\s*$", Options);
		static readonly Regex ClusterRe = new Regex(@"^\s*alter\s+cluster\s*\((.*)\)\s*;?\s*$", Options);
		static readonly Regex DropInstanceRe = new Regex(@"^drop\s+instance\s+(-?\d+)$", Options);
		static readonly Regex AddEndpointRe = new Regex(@"^add\s+endpoint\s+'((?:[^']|'')*)'$", Options);
		static readonly Regex BracketRe = new Regex(@"(?<![\w\])$])\[([A-Za-z_](?:[^\]\r\n]|\]\])*)\]");
		static readonly Regex ArrayBeforeRe = new Regex(@"\barray\s*$", RegexOptions.IgnoreCase);
		static readonly Regex CountRe = new Regex(@"\bcount\s*\(\s*\)", RegexOptions.IgnoreCase);
		static readonly Regex TokenRe = new Regex(@"'(?:[^']|'')*'|""(?:[^""]|"""")*""|[\w$.]+|\S");
		static readonly Regex Varchar0Re = new Regex(@"^varchar\s*\(\s*0\s*\)$", RegexOptions.IgnoreCase);

		readonly List<string> statements = new List<string>();
		readonly NpgsqlCommand command = new NpgsqlCommand();

		/// <summary>
		/// The command for text; with explain, the plan of its statement instead.
		/// </summary>
		public static NpgsqlCommand Build(string text, NpgsqlConnection connection, bool explain)
		{
			SqlRewriter rewriter = new SqlRewriter();
			Match use = UseRe.Match(text);
			if (use.Success)
			{
				rewriter.statements.Add("set search_path to " + Generic(use.Groups[1].Value));
				text = text.Substring(use.Length);
			}
			if (explain)
				rewriter.statements.Add("explain " + Generic(text));
			else if (text.Trim().Length > 0 || !use.Success)
				rewriter.Translate(text);
			rewriter.command.CommandText = string.Join(";\n", rewriter.statements.ToArray());
			rewriter.command.Connection = connection;
			return rewriter.command;
		}

		/// <summary>
		/// [name] ("]]" in it for "]") becomes a quoted lower case identifier and count() count(*),
		/// outside quotes.
		/// </summary>
		public static string Generic(string text)
		{
			StringBuilder result = new StringBuilder();
			int start = 0, i = 0;
			while (i < text.Length)
			{
				char c = text[i];
				int end = -1;
				Match bracket;
				if (c == '[' && (bracket = BracketRe.Match(text, i)).Success && bracket.Index == i)
				{
					i += bracket.Length; // a [name] is one, whatever quotes it holds
					continue;
				}
				if (c == '\'' || c == '"')
				{
					end = text.IndexOf(c, i + 1);
					while (end != -1 && end + 1 < text.Length && text[end + 1] == c)
						end = text.IndexOf(c, end + 2);
				}
				else if (c == '-' && i + 1 < text.Length && text[i + 1] == '-')
					end = text.IndexOf('\n', i);
				else
				{
					i++;
					continue;
				}
				if (end == -1)
					end = text.Length - 1;
				result.Append(GenericPart(text.Substring(start, i - start)));
				result.Append(text, i, end + 1 - i);
				i = start = end + 1;
			}
			result.Append(GenericPart(text.Substring(start)));
			return result.ToString();
		}

		static string GenericPart(string part)
		{
			part = CountRe.Replace(part, "count(*)");
			return BracketRe.Replace(part, delegate(Match m)
			{
				if (ArrayBeforeRe.IsMatch(part.Substring(0, m.Index)))
					return m.Value;
				return Quote(m.Groups[1].Value.Replace("]]", "]"));
			});
		}

		/// <summary>
		/// A name as PostgreSQL keeps it: unquoted ones in lower case.
		/// </summary>
		public static string Ident(string name)
		{
			if (name.StartsWith("\"") && name.EndsWith("\"") && name.Length > 1)
				return name.Substring(1, name.Length - 2).Replace("\"\"", "\"");
			return name.ToLowerInvariant();
		}

		public static string Quote(string name)
		{
			return "\"" + name.ToLowerInvariant().Replace("\"", "\"\"") + "\"";
		}

		string Parameter(object value)
		{
			string name = "obbetec_p" + command.Parameters.Count;
			command.Parameters.AddWithValue(name, value);
			return "@" + name;
		}

		void Translate(string original)
		{
			Match m = ProcedureRe.Match(original);
			if (m.Success)
			{
				CreateProcedure(Generic(m.Groups[1].Value), m.Groups[2].Value);
				return;
			}
			string text = Generic(original);
			if ((m = CreateTableRe.Match(text)).Success)
				CreateTable(m.Groups[1].Value, m.Groups[2].Value);
			else if ((m = AlterTableRe.Match(text)).Success)
				AlterTable(m.Groups[1].Value, m.Groups[2].Value);
			else if ((m = GenStatsRe.Match(text)).Success)
				statements.Add("analyze " + m.Groups[1].Value);
			else if ((m = DatabaseRe.Match(text)).Success)
				statements.Add(m.Groups[1].Value.ToLowerInvariant() == "create"
					? "create schema " + m.Groups[2].Value
					: "drop schema " + m.Groups[2].Value + " cascade");
			else if ((m = ExecRe.Match(text)).Success)
			{
				string arguments = m.Groups[2].Value;
				if (!arguments.StartsWith("("))
					arguments = "(" + arguments + ")";
				statements.Add("call " + m.Groups[1].Value + arguments);
			}
			else if ((m = ClusterRe.Match(text)).Success)
				AlterCluster(m.Groups[1].Value);
			else
				statements.Add(text);
		}

		/// <summary>
		/// ProcedureForm's "create procedure P begin ... end": a SQL procedure; the body as written
		/// (inside the template's "--" lines) is kept for sysprocedures.sql.
		/// </summary>
		void CreateProcedure(string name, string body)
		{
			Match template = TemplateBodyRe.Match(body);
			string kept = template.Success ? template.Groups[1].Value : body.Trim('\r', '\n');
			statements.Add("create procedure " + name + "() language sql set search_path from current as $obbetec$\n"
				+ Generic(body) + "\n$obbetec$");
			statements.Add("select system.set_procedure_sql(" + Parameter(name) + ", " + Parameter(kept) + ")");
		}

		/// <summary>
		/// TableStructure.GetCreateSql's form: Obbetec types, "comment '...'", "partition",
		/// "constraint N unique index (...)" and "constraint N not unique index (...)".
		/// </summary>
		void CreateTable(string table, string body)
		{
			List<string> clauses = new List<string>();
			List<string> after = new List<string>();
			foreach (string part in Split(body, ','))
			{
				string clause = part.Trim();
				MatchCollection t = TokenRe.Matches(clause);
				if (t.Count == 0)
					continue;
				string first = t[0].Value.ToLowerInvariant();
				if (first == "constraint")
				{
					clause = Constraint(table, clause, t, after);
					if (clause != null)
						clauses.Add(clause);
				}
				else if (Array.IndexOf(new string[] { "primary", "unique", "foreign", "check", "exclude", "like" }, first) >= 0)
					clauses.Add(clause);
				else
				{
					string comment;
					bool partition;
					clauses.Add(Column(clause, out comment, out partition));
					if (comment != null)
						after.Add("comment on column " + table + "." + t[0].Value + " is " + comment);
					if (partition)
						after.Add(Partition(table, t[0].Value, true));
				}
			}
			statements.Add("create table " + table + " (\n" + string.Join(",\n", clauses.ToArray()) + "\n)");
			statements.AddRange(after);
		}

		/// <summary>
		/// TableStructure.GetAlterSql's form: one clause a line.
		/// </summary>
		void AlterTable(string table, string body)
		{
			string alter = "alter table " + table + " ";
			foreach (string line in Split(body, '\n'))
			{
				string clause = line.Trim().TrimEnd(',').Trim();
				MatchCollection t = TokenRe.Matches(clause);
				if (t.Count == 0)
					continue;
				string w0 = t[0].Value.ToLowerInvariant();
				string w1 = t.Count > 1 ? t[1].Value.ToLowerInvariant() : "";
				if (w0 == "drop" && w1 == "constraint" && t.Count > 2)
					statements.Add("select system.drop_constraint(" + Parameter(table) + ", " + Parameter(Ident(t[2].Value)) + ")");
				else if (w0 == "drop" && t.Count > 1)
					statements.Add(alter + "drop column " + clause.Substring(t[1].Index));
				else if (w0 == "add" && w1 == "constraint")
				{
					List<string> index = new List<string>();
					string constraint = Constraint(table, clause.Substring(t[1].Index), TokenRe.Matches(clause.Substring(t[1].Index)), index);
					if (constraint != null)
						statements.Add(alter + "add " + constraint);
					statements.AddRange(index);
				}
				else if (w0 == "add" && t.Count > 1)
				{
					string comment;
					bool partition;
					statements.Add(alter + "add column " + Column(clause.Substring(t[1].Index), out comment, out partition));
					if (comment != null)
						statements.Add("comment on column " + table + "." + t[1].Value + " is " + comment);
					if (partition)
						statements.Add(Partition(table, t[1].Value, true));
				}
				else if (w0 == "alter" && w1 == "column" && t.Count > 3)
					AlterColumn(table, clause, t);
				else if (w0 == "rename" && w1 == "table" && t.Count > 3)
					statements.Add(alter + "rename to " + t[3].Value);
				else
					statements.Add(alter + clause);
			}
		}

		/// <summary>
		/// "alter column C type [not null] [default '...'] [comment '...'] [partition]
		/// [rename to N]": the column's whole new state.
		/// </summary>
		void AlterColumn(string table, string clause, MatchCollection t)
		{
			string column = t[2].Value;
			string[] keywords = { "not", "null", "default", "comment", "partition", "rename" };
			int i = 3;
			while (i < t.Count && Array.IndexOf(keywords, t[i].Value.ToLowerInvariant()) < 0)
				i++;
			string type = PgType(clause.Substring(t[3].Index, (i < t.Count ? t[i].Index : clause.Length) - t[3].Index).Trim());
			bool notNull = false, partition = false;
			string defaultValue = null, comment = null, rename = null;
			for (; i < t.Count; i++)
			{
				string w = t[i].Value.ToLowerInvariant();
				bool more = i + 1 < t.Count;
				if (w == "not")
					notNull = true;
				else if (w == "default" && more)
					defaultValue = t[++i].Value;
				else if (w == "comment" && more)
					comment = t[++i].Value;
				else if (w == "partition")
					partition = true;
				else if (w == "rename" && i + 2 < t.Count)
					rename = t[i += 2].Value;
			}
			string alter = "alter table " + table + " alter column " + column;
			statements.Add(alter + " type " + type + " using " + column + "::" + type);
			statements.Add(alter + (notNull ? " set not null" : " drop not null"));
			statements.Add(defaultValue != null ? alter + " set default " + defaultValue : alter + " drop default");
			statements.Add("comment on column " + table + "." + column + " is " + (comment ?? "null"));
			statements.Add(Partition(table, column, partition));
			if (rename != null)
				statements.Add("alter table " + table + " rename column " + column + " to " + rename);
		}

		/// <summary>
		/// "constraint N kind (...)": primary key and foreign key as they are, "unique index" as
		/// unique, "not unique index" as a create index added to after (null is returned).
		/// </summary>
		static string Constraint(string table, string clause, MatchCollection t, List<string> after)
		{
			string w2 = t.Count > 2 ? t[2].Value.ToLowerInvariant() : "";
			string w3 = t.Count > 3 ? t[3].Value.ToLowerInvariant() : "";
			string w4 = t.Count > 4 ? t[4].Value.ToLowerInvariant() : "";
			if (w2 == "not" && w3 == "unique" && w4 == "index" && t.Count > 5)
			{
				after.Add("create index " + t[1].Value + " on " + table + " " + clause.Substring(t[5].Index));
				return null;
			}
			if (w2 == "unique" && w3 == "index" && t.Count > 4)
				return clause.Substring(0, t[3].Index) + clause.Substring(t[4].Index);
			return clause;
		}

		/// <summary>
		/// A column definition with its Obbetec type replaced and "comment '...'" and
		/// "partition" taken out.
		/// </summary>
		static string Column(string clause, out string comment, out bool partition)
		{
			comment = null;
			partition = false;
			MatchCollection t = TokenRe.Matches(clause);
			StringBuilder result = new StringBuilder();
			int copied = 0;
			for (int i = 1; i < t.Count; i++)
			{
				string w = t[i].Value.ToLowerInvariant();
				int start = t[i].Index, last = i;
				string replacement = null;
				if (i == 1)
				{
					if (w == "varchar" && i + 3 < t.Count && t[i + 1].Value == "(" && t[i + 2].Value == "0" && t[i + 3].Value == ")")
						last = i + 3;
					bool precision = i + 1 < t.Count && t[i + 1].Value.ToLowerInvariant() == "precision";
					string type = clause.Substring(start, t[last].Index + t[last].Length - start);
					if (!precision && PgType(type) != type)
						replacement = PgType(type);
				}
				else if (w == "comment" && i + 1 < t.Count && t[i + 1].Value.StartsWith("'"))
				{
					comment = t[i + 1].Value;
					last = i + 1;
					replacement = "";
				}
				else if (w == "partition")
				{
					partition = true;
					replacement = "";
				}
				if (replacement != null)
				{
					result.Append(clause, copied, start - copied).Append(replacement);
					copied = t[last].Index + t[last].Length;
				}
				i = last;
			}
			return result.Append(clause.Substring(copied)).ToString();
		}

		static string PgType(string type)
		{
			if (Varchar0Re.IsMatch(type))
				return "varchar";
			switch (type.ToLowerInvariant())
			{
				case "datetime": return "timestamp";
				case "double": return "double precision";
				case "float": return "real";
				case "blob": return "bytea";
				case "uniqueidentifier": return "uuid";
				case "guid": return "system.guid";
				default: return type;
			}
		}

		string Partition(string table, string column, bool on)
		{
			return "select system.set_partition(" + Parameter(table) + ", " + Parameter(Ident(column)) + ", " + (on ? "true" : "false") + ")";
		}

		/// <summary>
		/// ClusterForm's "alter cluster ( drop instance N, add endpoint 'E' )".
		/// </summary>
		void AlterCluster(string body)
		{
			foreach (string part in Split(body, ','))
			{
				string clause = part.Trim();
				Match m;
				if ((m = DropInstanceRe.Match(clause)).Success)
					statements.Add("select system.drop_instance(" + Parameter(int.Parse(m.Groups[1].Value)) + ")");
				else if ((m = AddEndpointRe.Match(clause)).Success)
					statements.Add("select system.add_endpoint(" + Parameter(m.Groups[1].Value.Replace("''", "'")) + ")");
				else if (clause.Length > 0)
					throw new ArgumentException("Unknown alter cluster clause: " + clause);
			}
		}

		/// <summary>
		/// Splits text at separator where it is outside quotes and parentheses.
		/// </summary>
		static List<string> Split(string text, char separator)
		{
			List<string> parts = new List<string>();
			int depth = 0, start = 0;
			char quote = '\0';
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (quote != '\0')
				{
					if (c == quote)
						quote = '\0';
				}
				else if (c == '\'' || c == '"')
					quote = c;
				else if (c == '(')
					depth++;
				else if (c == ')')
					depth--;
				else if (c == separator && depth == 0)
				{
					parts.Add(text.Substring(start, i - start));
					start = i + 1;
				}
			}
			parts.Add(text.Substring(start));
			return parts;
		}
	}
}
