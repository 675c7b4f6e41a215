using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using RenneTo.MusicEditor.Core;

namespace CyteTro.Sections
{
  internal sealed class ResourceAssemblyLoader
  {
    private static readonly Assembly _resourceAssembly;

    static ResourceAssemblyLoader()
    {
      AppDomain.CurrentDomain.ResourceResolve += new ResolveEventHandler(ResourceAssemblyLoader.ResolveResource);
      AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(ResourceAssemblyLoader.ResolveAssembly);
      Assembly executingAssembly = Assembly.GetExecutingAssembly();
      string str = ResourceAssemblyLoader.GetResourceAssemblyName(executingAssembly);
      ResourceAssemblyLoader._resourceAssembly = Assembly.Load(str);
    }

    public ResourceAssemblyLoader()
    {
    }

    internal static void Initialize()
    {
    }

    private static Assembly ResolveAssembly(object sender, ResolveEventArgs args)
    {
      Assembly executingAssembly = Assembly.GetExecutingAssembly();
      string str1 = ResourceAssemblyLoader.GetResourceAssemblyName(executingAssembly);
      if (string.Equals(args.Name, str1))
      {
        Stream manifestResourceStream = executingAssembly.GetManifestResourceStream(str1);
        byte[] numArray = HJU.J(97L, manifestResourceStream);
        return Assembly.Load(numArray);
      }
      return (Assembly) null;
    }

    private static string GetResourceAssemblyName(Assembly assembly)
    {
      string name = assembly.FullName;
      int length = name.IndexOf(',');
      if (length >= 0)
        name = name.Substring(0, length);
      return name + '&';
    }

    private static Assembly ResolveResource(object sender, ResolveEventArgs args)
    {
      if (ResourceAssemblyLoader._resourceAssembly == null)
        return ResourceAssemblyLoader._resourceAssembly;
      foreach (string resourceName in ResourceAssemblyLoader._resourceAssembly.GetManifestResourceNames())
      {
        if (resourceName == args.Name)
          return ResourceAssemblyLoader._resourceAssembly;
      }
      return (Assembly) null;
    }
  }
#pragma warning restore 1591
}
