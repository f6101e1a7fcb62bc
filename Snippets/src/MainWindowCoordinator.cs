/*
 * Lets the main window accept dragged text or files, turning each drop into snippet creation or
 * distributor installation through the view model's commands. AttachDragHandlers and
 * DetachDragHandlers add and remove the same four handlers, so they belong in pairs; attaching
 * twice runs each handler twice. The hover handler and the drop handler both gate on
 * CanAcceptDrop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Snippets.Base;
using Snippets.UI.ViewModels;
using DataFormats = System.Windows.DataFormats;
using DragDropEffects = System.Windows.DragDropEffects;
using DragEventArgs = System.Windows.DragEventArgs;
using IDataObject = System.Windows.IDataObject;
using Window = System.Windows.Window;

internal sealed class MainWindowCoordinator
{
    private readonly Window _MyWindow;

    public MainWindowCoordinator(Window window)
    {
        _MyWindow = window;
    }

    private MainWindowViewModel MyWindowModel
    {
        // Cast on each access, so the DataContext must be a MainWindowViewModel by the time a drop
        // arrives, or the cast throws.
        get { return (MainWindowViewModel)_MyWindow.DataContext; }
    }

    public void AttachDragHandlers()
    {
        _MyWindow.DragEnter += MyWindow_DragEvent;
        _MyWindow.DragOver += MyWindow_DragEvent;
        _MyWindow.DragLeave += MyWindow_DragEvent;
        _MyWindow.Drop += MyWindow_Drop;
    }

    public void DetachDragHandlers()
    {
        _MyWindow.DragEnter -= MyWindow_DragEvent;
        _MyWindow.DragOver -= MyWindow_DragEvent;
        _MyWindow.DragLeave -= MyWindow_DragEvent;
        _MyWindow.Drop -= MyWindow_Drop;
    }

    /// <summary>
    /// Shared by enter, over and leave. For unsupported data it leaves Effects and Handled
    /// untouched, so the default drag feedback applies.
    /// </summary>
    private void MyWindow_DragEvent(object sender, DragEventArgs e)
    {
        if (!CanAcceptDrop(e.Data))
        {
            return;
        }

        e.Effects = DragDropEffects.Move;
        e.Handled = true;
    }

    private void MyWindow_Drop(object sender, DragEventArgs e)
    {
        if (!CanAcceptDrop(e.Data))
        {
            return;
        }


        // Unicode text wins over plain text, and both win over files. A drag offering both text
        // and a file list creates one snippet from the text only.
        if (e.Data.GetDataPresent(DataFormats.UnicodeText))
        {
            string data = e.Data.GetData(DataFormats.UnicodeText).ToString();
            MyWindowModel.NewSnippetCommand.Execute(data);
        }
        else if (e.Data.GetDataPresent(DataFormats.Text))
        {
            string data = e.Data.GetData(DataFormats.Text).ToString();
            MyWindowModel.NewSnippetCommand.Execute(data);
        }
        else if (e.Data.GetDataPresent(DataFormats.FileDrop))
        {
            string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (files != null)
            {
                // Distributor files are gathered and installed with one command call after the
                // loop. Every other file becomes its own snippet at once.
                List<string> distributorFiles = new List<string>();
                foreach (string file in files)
                {
                    if (ServiceLocator.Resolve<DistributingFeature>().IsDistributorFile(file))
                    {
                        distributorFiles.Add(file);
                    }
                    else
                    {
                        string source;
                        try
                        {
                            source = File.ReadAllText(file);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(StringConsts.ERROR_READ_FILE, ex);
                            // An unreadable file is logged and skipped, so the remaining files are
                            // still processed.
                            continue;
                        }

                        MyWindowModel.NewSnippetCommand.Execute(source);
                    }
                }

                if (CollectionGuards.HasItems(distributorFiles))
                {
                    MyWindowModel.DistributorLocalInstallCommand.Execute(distributorFiles.ToArray());
                }
            }
        }

        // The drop reports Copy, while hovering reported Move.
        e.Effects = DragDropEffects.Copy;
        e.Handled = true;
    }

    public static bool CanAcceptDrop(IDataObject data)
    {
        return
            data != null && (
                data.GetDataPresent(DataFormats.FileDrop) ||
                data.GetDataPresent(DataFormats.UnicodeText) ||
                data.GetDataPresent(DataFormats.Text));
    }
}
