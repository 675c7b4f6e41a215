using System;

internal static class Startup
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    [System.STAThreadAttribute()]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    private static void Main() {
        dc.tu();
    }
}

internal static class dc
{
    /// <summary>
    /// The program's start: the application, its markup and its message loop.
    /// </summary>
    internal static void tu()
    {
        Activation.Dialogs.MusicEditorApp app = new Activation.Dialogs.MusicEditorApp();
        app.InitializeComponent();
        app.Run();
    }
}
