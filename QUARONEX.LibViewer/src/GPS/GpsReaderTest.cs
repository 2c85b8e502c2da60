/*
 * Abstract GPS test: StartTest takes a callback for string messages, and StopTest ends the test.
 */
using System;
using System.IO.Ports;

namespace QUARONEX.LibViewer.GPS
{
    public abstract class GpsReaderTest
    {
        public abstract void StartTest(Action<string> gotMessageAction);

        public abstract void StopTest();
    }
}
