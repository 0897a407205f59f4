/*
 * Creates the Firebird generator hibernate_sequence during a database update if it is missing.
 * Init checks the system table RDB$GENERATORS and stores the result. OnProceduresCreated then
 * reads that stored flag, so Init must run first.
 */
namespace RenleLix.NORSARIX.Extensions.Firebird
{
    using System;

    using RenleLix.NORSARIX.Model;
    using RenleLix.NORSARIX.Model.Services;
    using RenleLix.NORSARIX.Runtime.Db;

    using NHibernate.Persister.Entity;

    internal class DbUpdater : DbUpdateHandler
    {
        private const string hibernate_sequence = "hibernate_sequence";

        /// <summary>
        /// Set only by Init; true means the sequence was not found and still has to be created.
        /// </summary>
        private bool hasChanges;

        public override Guid ProviderUid
        {
            get
            {
                return FirebirdProvider.UID;
            }
        }

        public override bool HasChanges
        {
            get
            {
                return this.hasChanges;
            }
        }

        /// <summary>
        /// Firebird updates never ask for constraints to be dropped and rebuilt.
        /// </summary>
        public override bool NeedRecreateConstraints
        {
            get
            {
                return false;
            }
        }

        public override void Init()
        {
            base.Init();

            // Generator names are compared in upper case on both sides, so a sequence created with
            // any letter case counts as present.
            int retVal = Convert.ToInt32(this.Transform.ExecuteScalar(
                string.Format("select count(*) from RDB$GENERATORS r where Upper(r.RDB$GENERATOR_NAME) = '{0}'", hibernate_sequence.ToUpper())));
            this.hasChanges = retVal <= 0;
        }

        public override void OnProceduresCreated()
        {
            base.OnProceduresCreated();

            if (this.hasChanges)
            {
                // Creates the sequence under the same name that FirebirdSequenceHiLoGenerator uses
                // when no sequence parameter is configured.
                this.Transform.ExecuteNonQuery("CREATE SEQUENCE hibernate_sequence");
            }
        }

    }
}
