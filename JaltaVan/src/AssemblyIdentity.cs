using System;
using System.Xml.Serialization;

/// <summary>
/// The assemblyIdentity element of the update file; its content is not read.
/// </summary>
[Serializable]
[XmlType("assemblyIdentity")]
public class AssemblyIdentity
{
}
