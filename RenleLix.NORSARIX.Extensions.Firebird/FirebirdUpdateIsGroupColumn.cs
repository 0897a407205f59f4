/*
 * Marks role rows as groups in Firebird with a single UPDATE. A row's IsGroup column gets 1 when
 * any row in the same table has that row's Id in the parent column. The statement runs through the
 * ITransformationProvider taken from the service locator. Errors are logged and swallowed, so
 * callers never see a failure.
 */
namespace RenleLix.NORSARIX.Extensions.Firebird
{
    using System;
    using RenleLix.NORSARIX.ComponentModel;
    using RenleLix.NORSARIX.Logging;
    using RenleLix.NORSARIX.Runtime.Db.ExtensionPoints;
    using RenleLix.NORSARIX.Runtime.Db.Migrator.Framework;
    using RenleLix.NORSARIX.Security.Model;
    using RenleLix.NORSARIX.Services;

    /// <summary>
    /// Компонент обновления поля IsGroup в таблице ролей
    /// </summary>
    [Component]
    internal class FirebirdUpdateIsGroupColumn : IUpdateIsGroupColumnExtension
    {
        public Guid ProviderUid
        {
            get
            {
                return FirebirdProvider.UID;
            }
        }

        public void Execute(string tableName, string isGroupColumnName, string parentColumnName)
        {
            try
            {
                var transformationProvider = Locator.GetServiceNotNull<ITransformationProvider>();
                // Example: if the row with Id 5 is the parent of at least one other row, row 5
                // gets 1. Rows that no row names as parent keep their current value. Names are
                // quoted only when the dialect requires it.
                var sql = string.Format(
                    @"UPDATE {0} a SET {1} = 1 where exists(SELECT {2} from {0} b WHERE b.{3} = a.{2})",
                    transformationProvider.Dialect.QuoteIfNeeded(tableName),
                    transformationProvider.Dialect.QuoteIfNeeded(isGroupColumnName),
                    transformationProvider.Dialect.QuoteIfNeeded("Id"),
                    transformationProvider.Dialect.QuoteIfNeeded(parentColumnName));
                transformationProvider.ExecuteNonQuery(sql);
            }
            catch (Exception ex)
            {
                // No exception is rethrown, so a failed update leaves the column unchanged and the
                // caller continues.
                Logger.Log.Error(SR.T("Error update IsGroup property. TableName: {0}", tableName), ex);
            }
        }
    }
}
