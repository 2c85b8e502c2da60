/*
 * Registers every recognized command-line switch with a CommandLineArgsSplitter and uses it to
 * split the raw argument array into CommandLineArg entries. The switch names are public constants,
 * so callers can find the parsed entries with the same strings.
 */
using System;
using System.Collections.Generic;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.CyraVel;

public static class CyraVelCommandLineArgs
{
    public const string TestConsistencyOnly = "-TestConsistencyOnly";
    public const string SameInstance = "-SameInstance";
    public const string NoAutoUpdate = "-NoAutoUpdate";
    public const string ReloadData = "-ReloadData";
    public const string Select = "-Select";
    public const string Center = "-Center";
    public const string CenterLonLat = "-CenterLonLat";
    public const string MapScale = "-MapScale";
    public const string SetPoint = "-SetPoint";
    public const string SetPointLonLat = "-SetPointLonLat";
    public const string AppConfig = "-AppConfig";

    /// <summary>
    /// A new splitter is built and filled on each call, so calls share no registration state.
    /// </summary>
    public static List<CommandLineArg> SplitArgs( string[] args )
    {
        var splitter = new CommandLineArgsSplitter();

        splitter.AddArg(TestConsistencyOnly);
        splitter.AddArg(SameInstance);
        splitter.AddArg(NoAutoUpdate);
        splitter.AddArg(ReloadData);
        splitter.AddArg(Select);
        splitter.AddArg(Center);
        splitter.AddArg(CenterLonLat);
        splitter.AddArg(MapScale);
        splitter.AddArg(SetPoint);
        splitter.AddArg(SetPointLonLat);
        splitter.AddArg(AppConfig);

        return splitter.Split(args);
    }
}
