/*
 * Keeps a file-open dialog's choices (file type, decimation flag and factor, anti-alias filter,
 * don't-show-again) in one object so they survive between openings. The constructor sets the
 * defaults, and CopyFrom overwrites every field from another instance.
 */
using System.Windows;

namespace Shared
{
    //Dialog Open Info를 저장해 둔다 (계속 유지해줘야 계속 판단 가능)
    public class DialogOpenInfoFIR
    {
        public bool bDec;
        public int dec_factor;
        public bool bEnableAAFilter;
        public FIRLoadType openfile_filterindex;
        public bool bDontShowMeAgain;

        public DialogOpenInfoFIR()
        {
            openfile_filterindex = FIRLoadType.txt;
            bDec = false;
            dec_factor = 1;
            bEnableAAFilter = false;
            bDontShowMeAgain = false;

        }
        /// <summary>
        /// Copies all five fields one by one, so src must not be null or a NullReferenceException
        /// is thrown.
        /// </summary>
        public void CopyFrom( DialogOpenInfoFIR src)
        {
            openfile_filterindex = src.openfile_filterindex;
            bDec = src.bDec;
            dec_factor = src.dec_factor;
            bEnableAAFilter = src.bEnableAAFilter;
            bDontShowMeAgain = src.bDontShowMeAgain;
        }
    }
}
