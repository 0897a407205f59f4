/*
 * Ties the Firebird provider to the core database structure: it reports FirebirdProvider.UID as
 * its provider id and the model's CoreDbStructure type as the parent it extends.
 */
namespace RenleLix.NORSARIX.Extensions.Firebird
{
    using System;

    using RenleLix.NORSARIX.Model;
    using RenleLix.NORSARIX.Model.Db;
    using RenleLix.NORSARIX.Runtime.Db;

    internal class CoreDbStructure : DbStructureExtension
    {
        public override Guid ProviderUid
        {
            get
            {
                return FirebirdProvider.UID;
            }
        }

        public override Type Parent
        {
            get
            {
                return typeof(Model.Db.CoreDbStructure);
            }
        }
    }
}
