using System;
using Shared;

namespace veltaVik
{
    // the files of a production test: the model they are for, its firmware and its configuration
    public class ManProdTest_FileInfo
    {
        public SOLNEREXModel model = SOLNEREXModel.SLA_none;
        public string path_fw = string.Empty;
        public string path_conf = string.Empty;
    }
}
