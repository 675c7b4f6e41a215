// Stand-in for the runner of the program's virtualised method bodies (ResourceProvider,
// ResourceLocator, IRunner; see README.md). The bodies are not part of these
// sources and are not rewritten: every call runs nothing and throws NotSupportedException naming
// the token it was asked to run.
using System;
using System.IO;

internal interface IRunner
{
    object vo(Stream stream, string token, object[] args);

    void a(Stream stream, string token, object[] args);
}

internal sealed class HiddenRunner : IRunner
{
    public object ajm(Stream stream, string token, object[] args)
    {
        throw new NotSupportedException("Virtualised method body not available: " + token);
    }

    public object vo(Stream stream, string token, object[] args)
    {
        return ajm(stream, token, args);
    }

    public void a(Stream stream, string token, object[] args)
    {
        ajm(stream, token, args);
    }
}

internal static class ResourceProvider
{
    internal static HiddenRunner Cd()
    {
        return new HiddenRunner();
    }

    internal static Stream Dd()
    {
        return Stream.Null;
    }
}

internal static class ResourceLocator
{
    internal static IRunner nc()
    {
        return ResourceProvider.Cd();
    }

    internal static Stream oc()
    {
        return ResourceProvider.Dd();
    }
}
