using System.Reflection;

[assembly: AssemblyTitle ("Quillon.SPGenv2.0")]
[assembly: AssemblyDescription ("SPGen is a Database Driven Applications Generator. It is a time saving storing procedure generator \"Tool\" for both .NET and Java application by using forward engineer. It is a Commercial Software and its Alpha Development.")]
[assembly: AssemblyCompany ("Quillon Software")]
[assembly: AssemblyProduct ("SPGenv2.0")]
[assembly: AssemblyCopyright ("Copyright © 2002 Quillon Software")]
[assembly: AssemblyTrademark ("")]
[assembly: AssemblyCulture ("")]		

[assembly: AssemblyDelaySign (false)]
[assembly: AssemblyKeyFile ("")]
[assembly: AssemblyKeyName ("")]
[assembly: AssemblyVersion ("2.0.2290.37715")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo ("ZenbeVel.SPGen.UnitTest")]
