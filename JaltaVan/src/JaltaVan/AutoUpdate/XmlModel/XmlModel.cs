using System.Collections.Generic;
using System.Xml.Serialization;

namespace JaltaVan.AutoUpdate.XmlModel {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class Settings {
        
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("dependency")]
    public class Dependency
    {
        [System.Xml.Serialization.XmlArrayItemAttribute("assemblyIdentity", IsNullable = false)]
        public List<DependencyFile> assemblies { get; set; }

        [System.Xml.Serialization.XmlArrayItemAttribute("registeryUpdate", IsNullable = false)]
        public List<DependencyFile> registeryUpdate { get; set; }

        [System.Xml.Serialization.XmlArrayItemAttribute("datbaseIdentity", IsNullable = false)]
        public List<DependencyFile> database { get; set; }

        [System.Xml.Serialization.XmlArrayItemAttribute("file", IsNullable = false)]
        public List<DependencyFile> files { get; set; }
    }


    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("dependencyAssemblyIdentity")]
    public class DependencyFile
    {
        [System.Xml.Serialization.XmlAttribute("name")]
        public string FileName { get; set; }

        [System.Xml.Serialization.XmlAttribute("bat")]
        public string BatchFileName { get; set; }

        [System.Xml.Serialization.XmlAttribute("version")]
        public string Version { get; set; }

        [System.Xml.Serialization.XmlAttribute("startUp")]
        public bool IsStartUp { get; set; }

        [System.Xml.Serialization.XmlAttribute("info")]
        public string FileInfo { get; set; }

        [System.Xml.Serialization.XmlAttribute("filesize")]
        public int FileSize { get; set; }

        [System.Xml.Serialization.XmlAttribute("updateRequired")]
        public bool NeedUpdate { get; set; }

        [System.Xml.Serialization.XmlAttribute("deleteUserDB")]
        public bool IsDeleteUserDB { get; set; }
    }
}
