/*
 * Holds a set of LockType settings, one per field, and moves them between instances, a comparison
 * and a binary stream. A new instance starts with every field Unlocked. CopyFrom overwrites all
 * fields from another instance. DataCompare checks the fields one by one, stopping at the first
 * mismatch and appending a label to a caller-supplied string. SaveInFile writes all fields as
 * 32-bit integers in a fixed order, and LoadFromFile reads them back in that order, reading the
 * later fields only when the given revision number reaches the matching RevChange constant.
 */
using System;
using System.Linq.Expressions;
using static Shared.LogManager;
using CommonDefLibrary;

using System.IO;

namespace Shared
{
    public class LockFeatures
    {
        /// <summary>
        /// Each field must be handled in the constructor, CopyFrom, DataCompare, SaveInFile and
        /// LoadFromFile. A new field also needs a place at the end of the stream order and its own
        /// revision check when loading, or streams with a lower rev would be misread.
        /// </summary>
        public LockType updateFW;
        public LockType pinEnable;
        public LockType limiterHW;
        public LockType samplerateChange;
        public LockType mixerConnection;
        public LockType xoInConnection;
        public LockType xoOutConnection;
        public LockType splitOutConnection;
        public LockType loadSavePreset;
        public LockType saveFileSetup;
        public LockType finalizeDSP;
        public LockType factoryRestore;
        public LockType muteCh;
        public LockType chanegLive;
        public LockType ampliConfig;
        public LockType bypassLocked;
        public LockType sourcesMan_create;
        public LockType sourcesMan_pinassign;
        public LockType speakerBlock;
        public LockType gpioConfig;
        public LockType inCodec;
        public LockType outCodec;

        /// <summary>
        /// Starting every field at Unlocked matters for loading: when LoadFromFile skips a field
        /// because rev is too low, a freshly constructed instance keeps Unlocked for that field.
        /// </summary>
        public LockFeatures()
        {
            updateFW = LockType.Unlocked;
            pinEnable = LockType.Unlocked;
            limiterHW = LockType.Unlocked;
            samplerateChange = LockType.Unlocked;
            mixerConnection = LockType.Unlocked;
            xoInConnection = LockType.Unlocked;
            xoOutConnection = LockType.Unlocked;
            splitOutConnection = LockType.Unlocked;
            loadSavePreset = LockType.Unlocked;
            saveFileSetup = LockType.Unlocked;
            finalizeDSP = LockType.Unlocked;
            factoryRestore = LockType.Unlocked;
            muteCh = LockType.Unlocked;
            chanegLive = LockType.Unlocked;
            ampliConfig = LockType.Unlocked;
            bypassLocked = LockType.Unlocked;
            sourcesMan_create = LockType.Unlocked;
            sourcesMan_pinassign = LockType.Unlocked;
            speakerBlock = LockType.Unlocked;
            gpioConfig = LockType.Unlocked;
            inCodec = LockType.Unlocked;
            outCodec = LockType.Unlocked;
        }

        /// <summary>
        /// Copies all 22 values from src, field by field, into this instance. A null src throws
        /// NullReferenceException on the first read.
        /// </summary>
        public void CopyFrom(LockFeatures src)
        {
            updateFW = src.updateFW;
            pinEnable = src.pinEnable;
            limiterHW = src.limiterHW;
            samplerateChange = src.samplerateChange;
            mixerConnection = src.mixerConnection;
            xoInConnection = src.xoInConnection;
            xoOutConnection = src.xoOutConnection;
            splitOutConnection = src.splitOutConnection;
            loadSavePreset = src.loadSavePreset;
            saveFileSetup = src.saveFileSetup;
            finalizeDSP = src.finalizeDSP;
            factoryRestore = src.factoryRestore;
            muteCh = src.muteCh;
            chanegLive = src.chanegLive;
            ampliConfig = src.ampliConfig;
            bypassLocked = src.bypassLocked;
            sourcesMan_create = src.sourcesMan_create;
            sourcesMan_pinassign = src.sourcesMan_pinassign;
            speakerBlock = src.speakerBlock;
            gpioConfig = src.gpioConfig;
            inCodec = src.inCodec;
            outCodec = src.outCodec;
        }

        /// <summary>
        /// Compares the fields in declaration order and returns false at the first one that
        /// differs, so only that first field is reported. errstr is only appended to, never
        /// cleared: the prefix is added even when true is returned, and after a mismatch the
        /// GetMemberName result for the differing field follows it. Example: if only limiterHW and
        /// gpioConfig differ, the method returns false after the limiterHW check and never looks at
        /// gpioConfig.
        /// </summary>
        public bool DataCompare(LockFeatures src, ref string errstr)
        {
            errstr += "LockFeatures - ";
            if ( updateFW != src.updateFW ) { errstr += MemberInfoGetting.GetMemberName(() => updateFW); return false; }
            if ( pinEnable != src.pinEnable ) { errstr += MemberInfoGetting.GetMemberName(() => pinEnable); return false; }
            if ( limiterHW != src.limiterHW ) { errstr += MemberInfoGetting.GetMemberName(() => limiterHW); return false; }
            if ( samplerateChange != src.samplerateChange ) { errstr += MemberInfoGetting.GetMemberName(() => samplerateChange); return false; }
            if ( mixerConnection != src.mixerConnection ) { errstr += MemberInfoGetting.GetMemberName(() => mixerConnection); return false; }
            if ( xoInConnection != src.xoInConnection ) { errstr += MemberInfoGetting.GetMemberName(() => xoInConnection); return false; }
            if ( xoOutConnection != src.xoOutConnection ) { errstr += MemberInfoGetting.GetMemberName(() => xoOutConnection); return false; }
            if ( splitOutConnection != src.splitOutConnection ) { errstr += MemberInfoGetting.GetMemberName(() => splitOutConnection); return false; }
            if ( loadSavePreset != src.loadSavePreset ) { errstr += MemberInfoGetting.GetMemberName(() => loadSavePreset); return false; }
            if ( saveFileSetup != src.saveFileSetup ) { errstr += MemberInfoGetting.GetMemberName(() => saveFileSetup); return false; }
            if ( finalizeDSP != src.finalizeDSP ) { errstr += MemberInfoGetting.GetMemberName(() => finalizeDSP); return false; }
            if ( factoryRestore != src.factoryRestore ) { errstr += MemberInfoGetting.GetMemberName(() => factoryRestore); return false; }
            if ( muteCh != src.muteCh ) { errstr += MemberInfoGetting.GetMemberName(() => muteCh); return false; }
            if ( chanegLive != src.chanegLive ) { errstr += MemberInfoGetting.GetMemberName(() => chanegLive); return false; }
            if ( ampliConfig != src.ampliConfig ) { errstr += MemberInfoGetting.GetMemberName(() => ampliConfig); return false; }
            if ( bypassLocked != src.bypassLocked ) { errstr += MemberInfoGetting.GetMemberName(() => bypassLocked); return false; }
            if ( sourcesMan_create != src.sourcesMan_create ) { errstr += MemberInfoGetting.GetMemberName(() => sourcesMan_create); return false; }
            if ( sourcesMan_pinassign != src.sourcesMan_pinassign ) { errstr += MemberInfoGetting.GetMemberName(() => sourcesMan_pinassign); return false; }
            if ( speakerBlock != src.speakerBlock ) { errstr += MemberInfoGetting.GetMemberName(() => speakerBlock); return false; }
            if ( gpioConfig != src.gpioConfig ) { errstr += MemberInfoGetting.GetMemberName(() => gpioConfig); return false; }
            if (inCodec != src.inCodec) { errstr += MemberInfoGetting.GetMemberName(() => inCodec); return false; }
            if (outCodec != src.outCodec) { errstr += MemberInfoGetting.GetMemberName(() => outCodec); return false; }

            return true;
        }

        /// <summary>
        /// Writes exactly 22 Int32 values, 88 bytes, in an order that differs from the declaration
        /// order. LoadFromFile reads in this same order, so the two sequences must be changed
        /// together.
        /// </summary>
        public void SaveInFile(BinaryWriter bw)
        {
            bw.Write((Int32)muteCh);
            bw.Write((Int32)saveFileSetup);
            bw.Write((Int32)pinEnable);
            bw.Write((Int32)loadSavePreset);
            bw.Write((Int32)chanegLive);
            bw.Write((Int32)finalizeDSP);
            bw.Write((Int32)updateFW);
            bw.Write((Int32)factoryRestore);
            bw.Write((Int32)limiterHW);
            bw.Write((Int32)samplerateChange);
            bw.Write((Int32)mixerConnection);
            bw.Write((Int32)xoOutConnection);
            bw.Write((Int32)ampliConfig);
            bw.Write((Int32)bypassLocked);
            bw.Write((Int32)xoInConnection);
            bw.Write((Int32)sourcesMan_create);
            bw.Write((Int32)sourcesMan_pinassign);
            bw.Write((Int32)speakerBlock);
            bw.Write((Int32)splitOutConnection);
            bw.Write((Int32)gpioConfig);
            bw.Write((Int32)inCodec);
            bw.Write((Int32)outCodec);
        }

        /// <summary>
        /// Reads the first nine values unconditionally, then reads each later group only when rev
        /// is at least that group's RevChange constant. A rev below every constant therefore
        /// consumes 36 bytes, and a rev meeting all of them consumes all 88 bytes that SaveInFile
        /// writes. A skipped field keeps whatever value the instance already held. Each integer is
        /// cast to LockType with no range check.
        /// </summary>
        public void LoadFromFile(BinaryReader br, int rev)
        {
            muteCh = (LockType)br.ReadInt32();
            saveFileSetup = (LockType)br.ReadInt32();
            pinEnable = (LockType)br.ReadInt32();
            loadSavePreset = (LockType)br.ReadInt32();
            chanegLive = (LockType)br.ReadInt32();
            finalizeDSP = (LockType)br.ReadInt32();
            updateFW = (LockType)br.ReadInt32();
            factoryRestore = (LockType)br.ReadInt32();
            limiterHW = (LockType)br.ReadInt32();
            // The three values under this check are read in the order samplerateChange,
            // mixerConnection, xoOutConnection, matching their positions in SaveInFile.
            // xoInConnection comes later under its own check.
            if ( rev >= RevChange.WIZARDIDENTIFICATION )
            {
                samplerateChange = (LockType)br.ReadInt32();
                mixerConnection = (LockType)br.ReadInt32();
                xoOutConnection = (LockType)br.ReadInt32();
            }
            if ( rev >= RevChange.AMPLICONFIGURATION )
            {
                ampliConfig = (LockType)br.ReadInt32();
            }
            if ( rev >= RevChange.LOCKBYPASSMENU )
            {
                bypassLocked = (LockType)br.ReadInt32();
            }
            if ( rev >= RevChange.MIXOVER )
            {
                xoInConnection = (LockType)br.ReadInt32();
            }
            if (rev >= RevChange.LOCKSOURCEMAN_phase1)
            {
                sourcesMan_create = (LockType)br.ReadInt32();
            }
            if (rev >= RevChange.LOCKSOURCEMAN_phase2)
            {
                sourcesMan_pinassign = (LockType)br.ReadInt32();
            }
            if (rev >= RevChange.SPEAKERBLOCK)
            {
                speakerBlock = (LockType)br.ReadInt32();
            }
            if ( rev >= RevChange.MATRIX_MOD )
            {
                splitOutConnection = (LockType)br.ReadInt32();
            }
            if (rev >= RevChange.GPIO_CONFIG)
            {
                gpioConfig = (LockType)br.ReadInt32();
            }
            // Both codec values sit under one revision check, so they are always read as a pair.
            if (rev >= RevChange.CODECLOCK)
            {
                inCodec = (LockType)br.ReadInt32();
                outCodec = (LockType)br.ReadInt32();
            }
        }
    }
}
