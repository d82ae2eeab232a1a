using System.Reflection;

[assembly: AssemblyTitle("YouSign Sbr ondertekenen")]
[assembly: AssemblyProduct("YouSign Sbr")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: log4net.Config.XmlConfigurator(Watch = true)]
