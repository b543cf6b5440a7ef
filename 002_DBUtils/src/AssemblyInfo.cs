using System;
using System.Reflection;
using System.Runtime.InteropServices;

// 有关程序集的一般信息由以下
// 控制。更改这些特性值可修改
// 与程序集关联的信息。
[assembly: AssemblyTitle("LanmeNex.DBUtils")]
[assembly: AssemblyDescription(".Net轻量级的多数据库访问类，简单易用，推荐安装Nuget Package")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("North Wind")]
[assembly: AssemblyProduct("DB Utils")]
[assembly: AssemblyCopyright("Copyright © Sample Author 2012")]
[assembly: AssemblyTrademark("LanmeNex®")]
[assembly: AssemblyCulture("")]

// 将 ComVisible 设置为 false 使此程序集中的类型
// 对 COM 组件不可见。如果需要从 COM 访问此程序集中的类型，
// 则将该类型上的 ComVisible 属性设置为 true。
[assembly: ComVisible(false)]

// 如果此项目向 COM 公开，则下列 GUID 用于类型库的 ID
[assembly: Guid("3fbbf272-a02a-46d5-8070-883c66a0f0e5")]

// 程序集的版本信息由下列四个值组成:
//
//      主版本
//      次版本 
//      内部版本号
//      修订号
//
[assembly: AssemblyVersion("1.0.0.1")]
[assembly: AssemblyFileVersion("0.8.0")]
