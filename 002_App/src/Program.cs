using System;

internal static class Startup
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    [System.STAThreadAttribute()]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    private static void Main() {
        ProgramStart.Run();
    }
}

internal static class ProgramStart
{
    /// <summary>
    /// The program's start: the application, its markup and its message loop.
    /// </summary>
    internal static void Run()
    {
        Activation.Dialogs.MusicEditorApp app = new Activation.Dialogs.MusicEditorApp();
        app.InitializeComponent();
        app.Run();
    }
}
