using System;
using System.Windows;
using CommonDefLibrary;
using Shared;

namespace veltaVik.DataManager.StateMachine
{
    // reads the device's log pages iStart..iStop into a text file, then hands control back to its parent
    public class StateMachine_ExportLog : StateMachineManager
    {
        public StateMachine_ExportLog(NUCoreApp obj, DeviceParams dev, uint _opcode) : base(obj, dev, _opcode)
        {
        }

        public ErrorLog Init(string _filename, int _iStart, int _iStop, DevStatisticsInfo _stat_info, Window hWnd, StateMachineReturnState _state)
        {
            return ErrorLog.NO_ERROR;
        }
    }
}
