using System;
using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("e发票赤字上传服务")]
[assembly: ComVisible(false)]
[assembly: Guid("3d355079-0dfb-4c50-ab91-00f54a2b43cf")]
[assembly: AssemblyVersion("2.2.0.*")]
[assembly: AssemblyCompany("Microsoft")]
[assembly: AssemblyProduct("uinv")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCopyright("版权所有 (C) Microsoft 2020")]
[assembly: AssemblyDescription("发票赤字上传服务")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyFileVersion("2.2.0.0")]
[assembly: AssemblyCulture("")]
