using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using RenleLix.NORSARIX.Model.Attributes;
using RenleLix.NORSARIX.Model.Metadata;
[assembly: SecurityTransparent()]
[assembly: Guid("a322aeac-d044-4917-9d23-c903045021a0")]
[assembly: CLSCompliant(true)]

namespace MelsaRio
{
	[MetadataAccessLevel(RenleLix.NORSARIX.Model.Metadata.MetadataAccessLevel.Module)]
	[Uid(__AssemblyInfo.UID_S)]
	[MetadataType(typeof(AssemblyInfoMetadata))]
	internal class __AssemblyInfo
	{
		public const string UID_S = "ed55eabc-6909-44aa-a149-ce8b7f51bdc3";

		static System.Guid _UID = new System.Guid(UID_S);
		
		public static System.Guid UID
		{
			get { return _UID; }
		}
	}
}
