/*
 * Maps a component kind and an id to a revision number: most kinds return one fixed value, while
 * several return one value for most ids and another when the id equals ICON_LASER, and unlisted
 * kinds return 0. The class also implements IDisposable with an empty constructor and an empty
 * Dispose, so instances hold no state.
 */
using System;

namespace CommonDefLibrary
{
    public sealed class SWCompVersion : IDisposable
    {
        //************
        #region // function

        public static int GetSWRevChange(CompVersion comp, int manid)
        {
            switch (comp)
            {
                case CompVersion.FILEMULTIPOINT: return 1038;
                case CompVersion.TEMPREC: return 1038;
                case CompVersion.FILEPRESET:
                    return (manid != (int)ManInfo.ICON_LASER) ?
                        1135 :
                        1068;
                case CompVersion.FILESETUP:
                    return (manid != (int)ManInfo.ICON_LASER) ?
                        1135 :
                        1068;
                // Example: FILESPEAKER with manid equal to ICON_LASER returns 1038, while any
                // other manid returns 1135.
                case CompVersion.FILESPEAKER:
                    return (manid != (int)ManInfo.ICON_LASER) ?
                        1135 :
                        1038;
                case CompVersion.FILEMODULE:
                    return (manid != (int)ManInfo.ICON_LASER) ?
                        1135 :
                        1038;
                case CompVersion.FILEDEVICE:
                    return (manid != (int)ManInfo.ICON_LASER) ?
                        1135 :
                        1068;
                case CompVersion.FILETARGET: return 1038;
                case CompVersion.FILEMAP:
                    return (manid != (int)ManInfo.ICON_LASER) ?
                        1135 :
                        1068;
                case CompVersion.FILEZONE: return 1038;
                case CompVersion.FILEFIR: return 1038;
                case CompVersion.FILEPERCEPT: return 1135;
                case CompVersion.UPDATEBTFW: return 1038;
                case CompVersion.FILEFW_wCONFIG: return 1139;
                // Any kind not listed above falls through to 0.
                default: return 0;
            }
        }

        #endregion function
        //************
        public SWCompVersion()
        {

        }
        /// <summary>
        /// Empty, since there is nothing to release; wrapping an instance in a using block has no
        /// effect.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
