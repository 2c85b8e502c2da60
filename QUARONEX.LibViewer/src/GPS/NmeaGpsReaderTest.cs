/*
 * Opens the configured serial port and passes each chunk of raw text it receives to a
 * caller-supplied callback, without parsing, to check that a port delivers data. StopTest unhooks
 * and closes the port and clears both fields, so StartTest must run again; calling StopTest before
 * StartTest throws inside the try and is only logged.
 */
using System;
using System.IO.Ports;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.Settings;

namespace QUARONEX.LibViewer.GPS;

public class NmeaGpsReaderTest : GpsReaderTest
{
	private readonly GpsSettings gpsSettings;
	private Action<string> gotMessageAction;
	private SerialPort serialPort;

	public NmeaGpsReaderTest(GpsSettings gpsSettings)
	{
		this.gpsSettings = gpsSettings;
	}

	// ReSharper disable UnusedMember.Global
	public override void StartTest(Action<string> gotMessageAction)
	{
		this.gotMessageAction = gotMessageAction;

		serialPort = new SerialPort
		{
			PortName = gpsSettings.ComPort,
			BaudRate = gpsSettings.BaudRate
		};
		serialPort.Open();
		GC.SuppressFinalize(serialPort.BaseStream);

		serialPort.DataReceived += serialPort_DataReceived;
	}

	/// <summary>
	/// Read errors are ignored so one failed chunk does not stop later events.
	/// </summary>
	private void serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
	{
		try
		{
			string data = ((SerialPort)sender).ReadExisting();

			gotMessageAction?.Invoke(data);
		}
		catch
		{
		}
	}

	public override void StopTest()
	{
		try
		{
			serialPort.DataReceived -= serialPort_DataReceived;
			if (serialPort.IsOpen)
			{
				GC.ReRegisterForFinalize(serialPort.BaseStream);
				serialPort.DiscardInBuffer();
			}

			serialPort.Close();
			serialPort.Dispose();
		}
		catch (Exception ex)
		{
			GlobalLog.LogError(ex);
		}

		serialPort = null;
		gotMessageAction = null;
	}
}
