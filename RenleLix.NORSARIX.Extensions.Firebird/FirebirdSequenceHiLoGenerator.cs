/*
 * Hands out hi/lo identifiers for NHibernate from a Firebird sequence. Configure must run first:
 * it resolves and qualifies the sequence name, reads max_lo and builds the SQL. Generate then
 * fetches a new block of ids from the sequence only when the current block is used up. The fetch
 * runs in its own transaction through TransactionHelper, which calls DoWorkInCurrentTransaction.
 * SqlCreateStrings and SqlDropString emit DDL for the same resolved name.
 */
namespace RenleLix.NORSARIX.Extensions.Firebird
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Runtime.CompilerServices;

    using RenleLix.NORSARIX.Logging;

    using NHibernate;
    using NHibernate.AdoNet.Util;
    using NHibernate.Engine;
    using NHibernate.Exceptions;
    using NHibernate.Id;
    using NHibernate.SqlCommand;
    using NHibernate.Type;
    using NHibernate.Util;

    internal class FirebirdSequenceHiLoGenerator : TransactionHelper, IPersistentIdentifierGenerator, NHibernate.Id.IConfigurable
    {
        private static readonly ILogger Log = Logger.GetLogger(typeof(FirebirdSequenceHiLoGenerator));

        public const string Sequence = "sequence";

        public const string Parameters = "parameters";

        public const string MaxLo = "max_lo";

        /// <summary>
        /// Block size from max_lo, 10 by default; a value of 1 or less turns off blocking.
        /// </summary>
        private int maxLo;

        /// <summary>
        /// Position inside the current block; Configure sets it above maxLo so the first Generate
        /// call fetches a block.
        /// </summary>
        private int lo;

        private long hi;

        private Type returnClass;

        private string sequenceName;

        private IType identifierType;

        private SqlString sql;

        private string parameters;

        public string SequenceName
        {
            get
            {
                return sequenceName;
            }
        }

        /// <summary>
        /// The name counts as qualified only when a dot appears after its first character. The
        /// backtick check looks at the whole configured string, so for "s.`x`" only the last part
        /// is quoted.
        /// </summary>
        public virtual void Configure(IType type, IDictionary<string, string> parms, NHibernate.Dialect.Dialect dialect)
        {
            var seqName = PropertiesHelper.GetString(Sequence, parms, "hibernate_sequence");
            var isBackticksEnclosed = StringHelper.IsBackticksEnclosed(seqName);
            var isQualified = seqName.IndexOf('.') > 0;

            if (isQualified)
            {
                string qualifier = StringHelper.Qualifier(seqName);
                seqName = StringHelper.Unqualify(seqName);
                seqName = StringHelper.PurgeBackticksEnclosing(seqName);
                sequenceName = qualifier + '.' + (isBackticksEnclosed ? dialect.QuoteForTableName(seqName) : seqName);
            }
            else
            {
                seqName = StringHelper.PurgeBackticksEnclosing(seqName);
                sequenceName = isBackticksEnclosed ? dialect.QuoteForTableName(seqName) : seqName;
            }

            parms.TryGetValue(Parameters, out this.parameters);

            string schemaName;
            parms.TryGetValue(PersistentIdGeneratorParmsNames.Schema, out schemaName);

            string catalogName;
            parms.TryGetValue(PersistentIdGeneratorParmsNames.Catalog, out catalogName);

            if (!isQualified)
            {
                // Only unqualified names get the catalog and schema from the parameters; a name
                // that already has a qualifier keeps it.
                sequenceName = dialect.Qualify(catalogName, schemaName, sequenceName);
            }

            this.identifierType = type;
            this.maxLo = PropertiesHelper.GetInt32(MaxLo, parms, 10);
            this.lo = this.maxLo + 1;
            this.returnClass = type.ReturnedClass;

            // gen_id with a step of maxLo moves the sequence forward by a whole block in one call
            // and returns the block's upper end.
            this.sql = maxLo > 1
                       ? new SqlString(string.Format("select gen_id( {0}, {1} ) from RDB$DATABASE", sequenceName, maxLo))
                       : new SqlString(dialect.GetSelectSequenceNextValString(sequenceName));
        }

        /// <summary>
        /// Synchronized locks the instance, so concurrent callers cannot share or skip ids from the
        /// same block.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public object Generate(ISessionImplementor session, object obj)
        {
            if (this.maxLo <= 1)
            {
                // keep the behavior consistent even for boundary usages
                var val = Convert.ToInt64(this.GenerateInternal(session, obj));
                // A value of 0 is never handed out; the sequence is read a second time instead.
                if (val == 0)
                {
                    val = Convert.ToInt64(this.GenerateInternal(session, obj));
                }

                return IdentifierGeneratorFactory.CreateNumber(val, this.returnClass);
            }

            if (this.lo >= this.maxLo)
            {
                // Turns the block's upper end into its first id. Example with maxLo 10: gen_id
                // returns 20, so hi is 11 and lo is 0, which gives ids 11 through 20 before the
                // next fetch.
                long hival = Convert.ToInt64(this.GenerateInternal(session, obj)) - maxLo + 1;

                this.hi = hival < 0 ? 0 : hival;
                // When hi is 0 or was clamped from a negative value, lo starts at 1 so that id 0
                // is skipped.
                this.lo = this.hi == 0 ? 1 : 0;

                Log.Debug("new hi value: " + this.hi);
            }

            return IdentifierGeneratorFactory.CreateNumber(this.hi + this.lo++, this.returnClass);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected object GenerateInternal(ISessionImplementor session, object obj)
        {
            return this.DoWorkInNewTransaction(session);
        }

        public string[] SqlCreateStrings(NHibernate.Dialect.Dialect dialect)
        {
            var strSeq = dialect.GetCreateSequenceString(this.sequenceName);
            string strParams = null;
            if (this.parameters != null)
            {
                // Any configured parameters follow the CREATE SEQUENCE text after a space. When
                // parameters is null, concatenation adds nothing.
                strParams = ' ' + this.parameters;
            }

            return new[] { strSeq + strParams };
        }

        public string[] SqlDropString(NHibernate.Dialect.Dialect dialect)
        {
            return new[] { dialect.GetDropSequenceString(this.sequenceName) };
        }

        public string GeneratorKey()
        {
            return this.sequenceName;
        }

        /// <summary>
        /// An empty result raises IdentifierGenerationException. Every error is logged and rethrown
        /// by the inner handler. A DbException is then also converted through the session factory's
        /// SQL exception converter, while other exceptions pass up unchanged.
        /// </summary>
        public override object DoWorkInCurrentTransaction(ISessionImplementor session, IDbConnection conn, IDbTransaction transaction)
        {
            try
            {
                object retval = null;
                IDbCommand st = conn.CreateCommand();
                IDataReader rs = null;

                st.CommandText = this.sql.ToString();
                st.CommandType = CommandType.Text;
                st.Transaction = transaction;
                PersistentIdGeneratorParmsNames.SqlStatementLogger.LogCommand("Reading high value:", st, FormatStyle.Basic);

                try
                {
                    rs = st.ExecuteReader();
                    if (!rs.Read())
                    {
                        var sm = "Could not read a Hi value - you need to create sequence: " + this.sequenceName;
                        Log.Error(sm);
                        throw new IdentifierGenerationException(sm);
                    }

                    retval = IdentifierGeneratorFactory.Get(rs, identifierType, session);
                    if (Log.IsDebugEnabled())
                    {
                        Log.Debug("Sequence Hi identifier generated: " + retval);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("could not read a hi value", ex);
                    throw;
                }
                finally
                {
                    if (rs != null)
                    {
                        // The reader and the command are released in finally, so they are freed on
                        // both the success and the error path.
                        rs.Close();
                    }

                    st.Dispose();
                }

                return retval;
            }
            catch (DbException sqle)
            {
                Log.Error("error generating sequence", sqle);
                throw ADOExceptionHelper.Convert(session.Factory.SQLExceptionConverter, sqle, "could not get next sequence value");
            }
        }
    }
}
