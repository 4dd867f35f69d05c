/*
 * Fourteen kinds, 0 to 13 without gaps and each value written out, so a stored number maps back by
 * a plain cast.
 */
using System;

namespace CommonDefLibrary
{
    public enum CompVersion
    {
        FILEDEVICE = 0,
        FILEFIR = 1,
        FILEFW_wCONFIG = 2,
        FILEMAP = 3,
        FILEMODULE = 4,
        FILEMULTIPOINT = 5,
        FILEPERCEPT = 6,
        FILEPRESET = 7,
        FILESETUP = 8,
        FILESPEAKER = 9,
        FILETARGET = 10,
        FILEZONE = 11,
        TEMPREC = 12,
        UPDATEBTFW = 13
    }
}
