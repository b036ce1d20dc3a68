/*
 * Binds Ctrl with the Subtract, Add and Return keys to the zoom out, zoom in and reset zoom
 * commands of a UISettings, each as a KeyInteractor built with the given dispose stack.
 */
using System.Windows.Input;
using Core.Shared.Interfaces.Dispose;
using Core.Shared.Interfaces.Interactors;
using Core.Shared.Presentation.Interactors;
using Core.Shared.Utilities.Global;

// ReSharper disable once CheckNamespace
public static class SettingsExtensions
{
    public static UISettings AddZoomFactorInteractors(this UISettings uiSettings, IDisposeStack disposeStack)
    {
        // Each interactor checks CanExecute before calling Execute through the two lambdas, always
        // with a null command parameter.
        new KeyInteractor(disposeStack, Key.Subtract, KeyState.Down, ModifierKeys.Control, () => uiSettings.ZoomOutCommand.CanExecute(null), () => uiSettings.ZoomOutCommand.Execute(null));
        new KeyInteractor(disposeStack, Key.Add, KeyState.Down, ModifierKeys.Control, () => uiSettings.ZoomInCommand.CanExecute(null), () => uiSettings.ZoomInCommand.Execute(null));
        new KeyInteractor(disposeStack, Key.Return, KeyState.Down, ModifierKeys.Control, () => uiSettings.ResetZoomCommand.CanExecute(null), () => uiSettings.ResetZoomCommand.Execute(null));
        // Returning the same instance lets calls be chained.
        return uiSettings;
    }
}
