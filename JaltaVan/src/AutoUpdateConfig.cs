/*
 * Defines the classes that XmlSerializer fills from an auto-update configuration document. A
 * configuration root holds one autoUpdate element, with release, version, resource-file and flag
 * settings, and one dependency element listing files in four arrays. The names read from the XML
 * come from the Xml attributes, not the property names. Any element missing from the document
 * leaves its property null, and any missing attribute leaves its default of null, 0 or false.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// The root element must be named configuration with no namespace; any other root makes
/// XmlSerializer.Deserialize throw InvalidOperationException.
/// </summary>
[Serializable]
[XmlRoot(Namespace = "", IsNullable = false, ElementName = "configuration")] 
public class AutoUpdateConfig
{
    [System.Xml.Serialization.XmlElement("autoUpdate")]
    public AutoUpdateInfo AutoUpdateInfo { get; set; }

    [System.Xml.Serialization.XmlElement("dependency")]
    public Dependency Dependency { get; set; }
}

/// <summary>
/// This class has no Xml attributes, so XmlSerializer uses the property names as element names,
/// with exact case, such as author and Synopsis.
/// </summary>
[Serializable]
public class HeaderInfo
{
    public string author { get; set; }

    public string company { get; set; }

    public string copyright { get; set; }

    public string Synopsis { get; set; }

    public string date { get; set; }
}


/// <summary>
/// XmlType only names the type; the element actually read is autoUpdate, from the XmlElement on
/// AutoUpdateConfig.
/// </summary>
[Serializable]
[XmlType("autoUpdate")]
public class AutoUpdateInfo
{
    [System.Xml.Serialization.XmlElement("releaseMessage")]
    public ReleaseMessage ReleaseMessage { get; set; }

    [System.Xml.Serialization.XmlElement("assemblyIdentity")]
    public AssemblyIdentity AssemblyIdentity { get; set; }

    [System.Xml.Serialization.XmlElement("versionInfo")]
    public VersionInfo VersionInfo { get; set; }

    [System.Xml.Serialization.XmlElement("incrementalResourceFile")]
    public ResourceFile IncrementalResourceFile { get; set; }

    [System.Xml.Serialization.XmlElement("intermediateResourceFile")]
    public ResourceFile IntermediateResourceFile { get; set; }

    /// <summary>
    /// Each setting is read from the flag attribute of its own element, such as installationMode. A
    /// missing element leaves the property null rather than false, so check for null before reading
    /// Flag.
    /// </summary>
    [System.Xml.Serialization.XmlElement("installationMode")]
    public FlagIdentity IsPromptInstall { get; set; }

    [System.Xml.Serialization.XmlElement("mandatory")]
    public FlagIdentity IsMandatory { get; set; }

    [System.Xml.Serialization.XmlElement("databaseUpdateRequired")]
    public FlagIdentity NeedUpdateDatabase { get; set; }

    [System.Xml.Serialization.XmlElement("minversioninstalled")]
    public Minversioninstalled MinVersionInstalled { get; set; }

    [System.Xml.Serialization.XmlElement("supportedVersions")]
    public SupportedVersions Versions { get; set; }

    [System.Xml.Serialization.XmlElement("deleteconfigdb")]
    public FlagIdentity IsDeleteconfigdb { get; set; }

    [System.Xml.Serialization.XmlElement("deleteGCP")]
    public FlagIdentity IsDeleteGCP { get; set; }

    [System.Xml.Serialization.XmlElement("isShellStartedByAutoUpdate")]
    public FlagIdentity isShellStartedByAutoUpdate { get; set; }
}


[Serializable]
[XmlType("releaseMessage")]
public class ReleaseMessage
{
    [System.Xml.Serialization.XmlAttribute("info")]
    public string Info { get; set; }
}

[Serializable]
[XmlType("versionInfo")]
public class VersionInfo
{
    [System.Xml.Serialization.XmlAttribute("intermediateVer")]
    public string IntermediateVersion { get; set; }

    [System.Xml.Serialization.XmlAttribute("incrementalVer")]
    public string IncrementalVersion { get; set; }
}

/// <summary>
/// filesize is UInt64 here, so values above Int32.MaxValue parse, while a negative value makes
/// deserialization throw.
/// </summary>
[Serializable]
public class ResourceFile
{
    [System.Xml.Serialization.XmlAttribute("uri")]
    public string Uri { get; set; }

    [System.Xml.Serialization.XmlAttribute("name")]
    public string ResourceName { get; set; }

    [System.Xml.Serialization.XmlAttribute("filecount")]
    public int FileCount { get; set; }

    [System.Xml.Serialization.XmlAttribute("filesize")]
    public UInt64 FileSize { get; set; }
}

[Serializable]
[XmlType("minversioninstalled")]
public class Minversioninstalled
{
    [System.Xml.Serialization.XmlAttribute("version")]
    public string Version { get; set; }
}

[Serializable]
[XmlType("supportedVersions")]
public class SupportedVersions
{
    /// <summary>
    /// The whole versions attribute is kept as one unparsed string.
    /// </summary>
    [System.Xml.Serialization.XmlAttribute("versions")]
    public string VersionSupported { get; set; }
}


[Serializable]
[XmlType("dependencyAssemblyIdentity")]
public class DependencyFile
{
    [System.Xml.Serialization.XmlAttribute("name")]
    public string FileName { get; set; }

    [System.Xml.Serialization.XmlAttribute("bat")]
    public string BatchFileName { get; set; }

    [System.Xml.Serialization.XmlAttribute("version")]
    public string Version { get; set; }

    /// <summary>
    /// A bool attribute accepts true, false, 1 or 0; other text makes deserialization throw, and a
    /// missing attribute gives false.
    /// </summary>
    [System.Xml.Serialization.XmlAttribute("startUp")]
    public bool IsStartUp { get; set; }

    [System.Xml.Serialization.XmlAttribute("info")]
    public string FileInfo { get; set; }

    /// <summary>
    /// This is Int32, unlike ResourceFile's UInt64, so a filesize above 2147483647 in a dependency
    /// entry makes deserialization throw.
    /// </summary>
    [System.Xml.Serialization.XmlAttribute("filesize")]
    public Int32 FileSize { get; set; }

    [System.Xml.Serialization.XmlAttribute("updateRequired")]
    public bool NeedUpdate { get; set; }

    [System.Xml.Serialization.XmlAttribute("deleteUserDB")]
    public bool IsDeleteUserDB { get; set; }

    [System.Xml.Serialization.XmlAttribute("location")]
    public string Location { get; set; }
    
}

[Serializable]
[XmlType("dependency")]
public class Dependency
{
    /// <summary>
    /// With no XmlArray attribute, the wrapper element takes the property name, so entries are read
    /// as assemblyIdentity items inside an assemblies element.
    /// </summary>
    [System.Xml.Serialization.XmlArrayItem("assemblyIdentity", IsNullable = false)]
    public DependencyFile[] assemblies { get; set; }

    /// <summary>
    /// registeryUpdate and files both use the item name file; they stay apart because each sits
    /// inside its own wrapper element named after the property.
    /// </summary>
    [System.Xml.Serialization.XmlArrayItem("file", IsNullable = false)]
    public DependencyFile[] registeryUpdate { get; set; }

    [System.Xml.Serialization.XmlArrayItem("datbaseIdentity", IsNullable = false)]
    public DependencyFile[] database { get; set; }

    [System.Xml.Serialization.XmlArrayItem("file", IsNullable = false)]
    public DependencyFile[] files { get; set; }
}

[Serializable]
public class FlagIdentity
{
    [System.Xml.Serialization.XmlAttribute("flag")]
    public bool Flag { get; set; }
}
