using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

using RenleLix.NORSARIX;
using RenleLix.NORSARIX.Model.Attributes;
using RenleLix.NORSARIX.Model.Entities;
using RenleLix.NORSARIX.ComponentModel;

// ReSharper disable InconsistentNaming

namespace MelsaRio.Models {
    /// <summary>
    /// Пользовательский объект
    /// </summary>
    internal class __Resources_IMyObjectEntity {
        /// <summary>
        /// Название
        /// </summary>
        public static string DisplayName { get { return SR.T("MyObjectEntity"); }}

    }
}

// ReSharper restore InconsistentNaming
