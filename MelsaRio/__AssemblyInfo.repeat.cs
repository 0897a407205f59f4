/*
 * Gives an internal class a fixed identifier, exposed as a string constant for the Uid attribute
 * and as a parsed Guid.
 */
using RenleLix.NORSARIX.Model.Attributes;
using RenleLix.NORSARIX.Model.Metadata;

namespace MelsaRio {

[MetadataAccessLevel(MetadataAccessLevel.Administration)]
[MetadataType(typeof(AssemblyInfoMetadata))]
[Uid(UID_S)]
internal class __AssemblyInfo {
    
    public const string UID_S = "ed55eabc-6909-44aa-a149-ce8b7f51bdc3";
    public static System.Guid UID { get { return _UID; } }
    /// <summary>
    /// Parsed from the same text as UID_S; change both together.
    /// </summary>
    private static System.Guid _UID = new System.Guid("ed55eabc-6909-44aa-a149-ce8b7f51bdc3");
    
} 
}
