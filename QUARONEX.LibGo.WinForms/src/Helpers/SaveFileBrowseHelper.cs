/*
 * Keeps a TextBox that holds an output file path in step with a save dialog and with a directory
 * remembered under a restore key. The constructor picks the starting directory, may prefer the
 * suggested directory when it is reachable, and pre-fills the box with a path built by
 * getFreeFilePath. Browse, StoreDirectory and SuggestFilePath all split the box's current text
 * through GetFilePathPartsFromTextBox, which falls back to the suggested directory, file name and
 * default extension for any part the text lacks. ManuallyChangedPath is set by key presses in the
 * box and cleared by a successful Browse.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.Helpers;

public class SaveFileBrowseHelper
{
    private readonly TextBox _textBox;
    private readonly string _restoreKey;
    private readonly string _suggestedDirectory;
    private readonly string _filter;
    private readonly string _defaultExt;
    private string _suggestedFileName;
    /// <summary>
    /// True only when the constructor confirmed that the suggested directory exists; until the next
    /// successful Browse it makes the dialog open there instead of in the directory typed in the
    /// box.
    /// </summary>
    private bool _ignoreCurrentDirectory;

    public bool ManuallyChangedPath { get; private set; }

    public SaveFileBrowseHelper(TextBox textBox, string restoreKey, string suggestedDirectory, string suggestedFileName, string defaultExt, string filter, bool preferSuggestedDirectory = false)
    {
        _textBox = textBox;
        _restoreKey = restoreKey;
        _suggestedDirectory = GuiHelpers.GetInitialDirectory(restoreKey, suggestedDirectory);
        _suggestedFileName = suggestedFileName;
        _defaultExt = defaultExt;
        _filter = filter;
        _ignoreCurrentDirectory = false;

        var lastOpenDirectory = _suggestedDirectory;

        // The preference applies only with a non-empty restore key and suggested directory; if the
        // existence check throws, the directory chosen by GetInitialDirectory is kept and the flag
        // stays false.
        if (preferSuggestedDirectory && !string.IsNullOrEmpty(restoreKey) && !string.IsNullOrEmpty(suggestedDirectory))
        {
            try
            {
                if (QUARONEX.LibGo.Helpers.FileHelpers.CheckDirectoryExists(suggestedDirectory, 2000))
                {
                    lastOpenDirectory = suggestedDirectory;
                    _suggestedDirectory = suggestedDirectory;
                    _ignoreCurrentDirectory = true;
                }
            }
            catch { }
        }

        // The box is pre-filled only when directory, name and extension are all non-empty; the
        // extension is stored without a dot, so "csv" is passed on as ".csv".
        if (!string.IsNullOrEmpty(lastOpenDirectory) && !string.IsNullOrEmpty(_suggestedFileName) && !string.IsNullOrEmpty(_defaultExt))
        {
            _textBox.Text = QUARONEX.LibGo.Helpers.FileHelpers.getFreeFilePath(lastOpenDirectory, _suggestedFileName, "." + _defaultExt, false);
        }

        // Any key press counts, arrow keys included; assigning Text in code raises no KeyDown, so
        // the helper's own updates never set this flag.
        textBox.KeyDown += (_, _) => ManuallyChangedPath = true;
    }

    public bool Browse()
    {
        // Passing false means a typed directory is used only if it currently exists; otherwise the
        // suggested directory is kept.
        GetFilePathPartsFromTextBox(false, out var directory, out var fileName, out var ext);

        //If the last selected directory existed when the helper object was created
        //use this again even if the file's directory selected inbetween didn't exist.
        //This will prevent to lose the folder (eg. if the file is on a network drive and currently not connected)
        if (_ignoreCurrentDirectory && !string.IsNullOrEmpty(_suggestedDirectory))
            directory = _suggestedDirectory;

        string filename = GuiHelpers.BrowseSaveFile(_filter, ext, directory, null, fileName, true, true);
        // A null or empty result is treated as a cancelled dialog and returns false with the box
        // unchanged.
        if (!string.IsNullOrEmpty(filename))
        {
            try
            {
                // If resolving the full path or storing its directory throws, the box and flags
                // stay as they were and Browse returns false.
                filename = QUARONEX.LibGo.Helpers.FileHelpers.GetFullPath(filename);
                GuiHelpers.StoreDirectoryOfFile(_restoreKey, filename);
                _textBox.Text = filename;
                // From now on the dialog follows the directory in the box instead of the one
                // confirmed at construction.
                _ignoreCurrentDirectory = false;
                ManuallyChangedPath = false;
                return true;
            }
            catch { }
        }
        return false;
    }

    /// <summary>
    /// Starts from the suggested parts and overrides each one the box text supplies. For example
    /// "C:\out\report.txt" gives name "report" and extension "txt", and gives directory "C:\out"
    /// when that directory exists or the existence check is skipped. For ".tar.gz" only ".gz"
    /// counts as the extension, so "gz" is returned.
    /// </summary>
    public void GetFilePathPartsFromTextBox(bool ignoreWhetherDirectoryExists, out string directory, out string fileName, out string extension)
    {
        directory = _suggestedDirectory;
        fileName = _suggestedFileName;
        extension = _defaultExt;

        string currentPath = _textBox.Text;

        if (!string.IsNullOrEmpty(currentPath))
        {
            fileName = Path.GetFileNameWithoutExtension(currentPath);

            var currentExt = Path.GetExtension(currentPath);
            if (!string.IsNullOrEmpty(currentExt))
            {
                extension = currentExt.Replace(".", "");
            }

            // Only a rooted path can supply the directory; a relative text such as "sub\a.txt"
            // keeps the suggested directory.
            if (Path.IsPathRooted(currentPath))
            {
                string currentDirectory = Path.GetDirectoryName(currentPath);
                if (!string.IsNullOrEmpty(currentDirectory))
                {
                    if (ignoreWhetherDirectoryExists || QUARONEX.LibGo.Helpers.FileHelpers.CheckDirectoryExists(currentDirectory, 2000))
                    {
                        directory = currentDirectory;
                    }
                }
            }
        }
    }

    public void StoreDirectory()
    {
        // Passing true stores the typed directory even when it is not reachable right now.
        GetFilePathPartsFromTextBox(true, out var directory, out _, out _);
        GuiHelpers.StoreDirectory(_restoreKey, directory, false);
    }

    public void SuggestFilePath(string newName)
    {
        GetFilePathPartsFromTextBox(false, out var directory, out var fileName, out var extension);

        // A non-empty name also replaces the stored suggestion, so it is used later whenever the
        // box is empty.
        if (!string.IsNullOrEmpty(newName))
        {
            _suggestedFileName = newName;
            fileName = newName;
        }

        // All three parts must be non-empty; otherwise the box text is left as it is.
        if (!string.IsNullOrEmpty(directory) && !string.IsNullOrEmpty(fileName) && !string.IsNullOrEmpty(extension))
        {
            _textBox.Text = QUARONEX.LibGo.Helpers.FileHelpers.getFreeFilePath(directory, fileName, "." + extension, false);
        }
    }
}
