/*
 * Holds the module's fixed id and GUID, and a name taken from SR.T only once, when the class is
 * first initialized, not on each read.
 */
using System;
using RenleLix.NORSARIX.Security;
using RenleLix.NORSARIX.Web.Configuration;
using RenleLix.NORSARIX.Model.Attributes;
namespace MelsaRio
{
	public static class __ModuleInfo
	{
		public const string ModuleId = "MelsaRio";

		/// <summary>
		/// Same GUID text as the assembly-level Guid attribute.
		/// </summary>
		public const string UID_S = "a322aeac-d044-4917-9d23-c903045021a0";
		public static readonly System.Guid UID = new System.Guid(UID_S);
		/// <summary>
		/// LocalizedName (Название модуля)
		/// </summary>
		public static string LocalizedName = RenleLix.NORSARIX.SR.T("MelsaRio");
	}
}
