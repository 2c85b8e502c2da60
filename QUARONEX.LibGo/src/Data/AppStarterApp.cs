/*
 * Runs a batch of other apps, one row of a feature table at a time. For each row it reads a
 * command line from the parameter field and expands "[column]" placeholders with that row's
 * values. It then splits the text at each "--run " into separate commands, and parses and runs
 * each one through AppParser under the shared ProcessInfo. A failure in one row is logged and the
 * batch goes on, but cancellation is rethrown. When an exit code field is named, the row's final
 * exit code is written back to the table once the row is done.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using CommandLine;
using QUARONEX.LibGo.AppRunner;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.AppRunner;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibGo.Data;

[AllowCancel]
[Description("An App for Batching other Apps.")]
public class AppStarterApp : LibGoApp<AppResult>
{
	[PathProp(PathType.FileOpen, "<VECTOR>", returnIfInvalid: true)]
	[Option("table", Required = true, HelpText = "The path to the table.")]
	public EventualFeatures? Table { get; set;}
	
	/// <summary>
	/// Names the column that holds each row's command line; "parameter" is used when the option is
	/// not given.
	/// </summary>
	[Option("parameterField", Required = true, Default = "parameter", HelpText = "The name of the parameter field.")]
	public string ParameterField { get; set;} = "parameter";
	/// <summary>
	/// Optional; when it is null or whitespace, no exit code is written back to the table.
	/// </summary>
	[Option("exitCodeField", Required = false, HelpText = "A field where the process exit code will be saved.")]
	public string? ExitCodeField { get; set;}
	protected override AppResult RunInternal(ProcessInfo processInfo)
	{
		// Get() gives the table object used below to open an edit scope for exit codes, while the
		// rows themselves are enumerated from Table.Features.
		var table = Table!.Get();

		var data = Table.Features.ToList();
		// The row count is the denominator both for each row's progress step and for the "x/y
		// successful." end message.
		var rowCount = data.Count;

		// Counted per command rather than per row, for each run that ends with an exit code of
		// zero or more.
		var executedCount = 0;

		using (var pb = processInfo.Pbc?.Create("Processing", ProgressStyle.Continuous))
		{
			foreach (var item in data)
			{
				pb?.SetStatus("Processing " + item.GetName());

				// Stays -1 for a row that yields no commands and is not set by any other branch.
				var exitCode = -1;

				try
				{
					var cmdLine = (string)item[this.ParameterField]!;

					var containedPlaceHolder = true;
					var passes = 0;

					// Loops until no placeholder remains, so a substituted value that itself holds
					// a "[column]" token is expanded too; the loop stops after one pass per column
					// plus one, which is enough for any chain of columns without a cycle.
					while (containedPlaceHolder && passes++ <= item.Table.Columns.Count)
					{
						cmdLine = replacePlaceHolders(cmdLine, item, out containedPlaceHolder);
					}
					
					// Split drops the "--run " separator, so it is put back on each part, e.g.
					// "--run A x --run B y" gives "--run A x " and "--run B y"; any text before
					// the first "--run " also becomes its own "--run " command.
					var cmdLines = cmdLine.Split("--run ", StringSplitOptions.RemoveEmptyEntries).Select(p => "--run " + p).ToArray();

					foreach (var cmd in cmdLines)
					{
						processInfo.LogDebug(cmd);
						
						var sw = new StringWriter();

						var args = MiscHelpers.SplitCommandlineArguments(cmd);

						// The Disposables passed to the parser are released when this command's
						// iteration ends.
						using var pm = new Disposables();
						
						// Parser messages go into sw so that they can be logged with the row key
						// if parsing fails.
						if (AppParser.ParseCommandLine(args, true, sw, pm, out var app) == true)
						{
							using var _ = app;
							
							using var end = app!.RunBase(processInfo!);
							
							processInfo.LogInfo($"Finished ID {item.GetFeatureKey()}{Environment.NewLine}{app.FormatEndMessage(end, false)}");

							// A run that returns no result counts as exit code 0.
							exitCode = end?.ExitCode ?? 0;
							
							if (exitCode > -1)
								executedCount++;
						}
						else
						{
							processInfo.LogWarning($"Error parsing command line of ID {item.GetFeatureKey()} {sw}");
							// -9999 marks a command line that could not be parsed, apart from the
							// -1 used for other failures.
							exitCode = -9999;
						}
					}

					pb?.IncrementProgress(1d / rowCount);

					// Checked once per row after all its commands; the cancellation exception is
					// rethrown below, so it ends the whole batch instead of being logged as a row
					// error.
					processInfo.ThrowIfCancellationRequested();
				}
				catch (OperationCanceledException)
				{
					throw;
				}
				catch (Exception ex)
				{
					processInfo.LogWarning(ex, $"Error processing ID {item.GetFeatureKey()}");

					// An exception that carries its own exit code keeps it, and any other
					// exception is recorded as -1.
					if (ex is ExceptionWithExitCode ec)
					{
						exitCode = ec.ExitCode;
					}
					else
					{
						exitCode = -1;
					}

				}

				// The exit code is written for failed rows as well, and only the last command's
				// code is kept when a row has several.
				if (!string.IsNullOrWhiteSpace(this.ExitCodeField))
				{
					using (var edit = table.Edit(true))
					{
						item[this.ExitCodeField] = exitCode;
					}
				}
			}

			return new AppResult { EndMessage = $"{executedCount}/{rowCount} successful." };
		}
	}

	/// <summary>
	/// Makes one pass over all columns and replaces "[name]" case-insensitively with the column
	/// value, converted with the invariant culture so that a value such as 1.5 stays "1.5". The out
	/// flag reports whether any placeholder was found in this pass. For example, with a="x[b]" and
	/// b="5", "[a]" becomes "x[b]" and then "x5", and a third pass finds nothing.
	/// </summary>
	private string replacePlaceHolders(string input, DataRow row, out bool containedPlaceHolder)
	{
		var res = input;

		containedPlaceHolder = false;

		foreach (DataColumn col in row.Table.Columns)
		{
			var rowPlaceHolder = "[" + col.ColumnName + "]";

			if (res.IndexOf(rowPlaceHolder, StringComparison.InvariantCultureIgnoreCase) > -1)
			{
				containedPlaceHolder = true;
				res = res.ReplaceString(rowPlaceHolder, Convert.ToString(row[col], CultureInfo.InvariantCulture)!, StringComparison.InvariantCultureIgnoreCase)!;
			}
		}

		return res;
	}
}
