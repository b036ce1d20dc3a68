/*
 * Entry point that runs TheMain with the example's configuration, session, application, window and
 * recipe types and returns its exit code.
 */
using System;
using System.Windows;
using Core.Shared.Presentation.Deployment;

namespace Example
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            return new TheMain<ExampleConfiguration, ExampleSession, Application, MainWindow, ExampleRecipe>().Run(args, "Example").ExitCode;
        }
    }
}
