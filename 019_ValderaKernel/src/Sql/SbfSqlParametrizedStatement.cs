using System;
using System.Collections.Generic;
using System.Data;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Sql
{
    /// <summary>
    /// A SQL condition (where clause) whose values travel as command parameters ("@p0", "@p1"...).
    /// </summary>
    public class SbfSqlParametrizedStatement
    {
        private readonly List<Parameter> _parameters = new List<Parameter>();

        public SbfSqlParametrizedStatement(string text)
        {
            Text = text;
        }

        /// <summary>The condition, without "WHERE".</summary>
        public string Text { get; private set; }

        /// <summary>An empty statement (no condition) for the queries of a main manager.</summary>
        public static SbfSqlParametrizedStatement Create(SbfBaseMainManager mainManager)
        {
            return new SbfSqlParametrizedStatement(string.Empty);
        }

        /// <summary>A copy of the statement, or an empty one for null, that conditions can be added to.</summary>
        internal static SbfSqlParametrizedStatement CopyOf(SbfSqlParametrizedStatement statement)
        {
            SbfSqlParametrizedStatement copy = new SbfSqlParametrizedStatement(statement == null ? null : statement.Text);
            if (statement != null)
                copy._parameters.AddRange(statement._parameters);
            return copy;
        }

        /// <summary>Adds a value, typed and written by its domain when given; returns its placeholder.</summary>
        internal string AddParameter(object value, UbiDomain domain)
        {
            string name = "@p" + _parameters.Count;
            _parameters.Add(new Parameter { Name = name, Value = value, Domain = domain });
            return name;
        }

        /// <summary>Restricts the statement further: the condition is added with AND.</summary>
        internal void And(string condition)
        {
            Text = string.IsNullOrEmpty(Text) ? condition : "(" + Text + ") AND (" + condition + ")";
        }

        /// <summary>A command on the connection running sql, with this statement's values bound.</summary>
        public IDbCommand CreateCommand(UbiSqlConnection cnx, string sql)
        {
            IDbCommand command = cnx.CreateCommand();
            command.CommandText = sql;
            foreach (Parameter parameter in _parameters)
            {
                IDbDataParameter dbParameter = command.CreateParameter();
                dbParameter.ParameterName = parameter.Name;
                if (parameter.Domain != null && parameter.Value != null)
                {
                    parameter.Domain.FillDbParameter(cnx.Dialect, dbParameter);
                    parameter.Domain.PutSqlValue(cnx.Dialect, parameter.Value, dbParameter);
                }
                else
                {
                    dbParameter.Value = parameter.Value ?? DBNull.Value;
                }
                command.Parameters.Add(dbParameter);
            }
            return command;
        }

        private sealed class Parameter
        {
            public string Name;
            public object Value;
            public UbiDomain Domain;
        }
    }
}
