/*
 * Saves link groups and channel groups with the program's own writers into memory and loads them
 * back with its readers. Reader runs a write action on a MemoryStream, rewinds it and returns a
 * reader for the loader. Older file layouts are imitated by writing raw ints and loading them with
 * an earlier RevChange. ProductLibraryTests packs a small XML into the library container beside
 * the entry assembly and queries it through ProductManager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CommonDefLibrary;
using Shared;
using veltaVik;
using Xunit;

namespace NorneNex.Tests
{
    // what a device file keeps of the links and the groups, written and read back by the program's own code
    public class FilesTests
    {
        /// <summary>
        /// Flush pushes buffered bytes into the stream before it is rewound. The writer is not
        /// disposed, because disposing a BinaryWriter closes the MemoryStream that the reader still
        /// needs.
        /// </summary>
        static BinaryReader Reader(Action<BinaryWriter> write)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            write(bw);
            bw.Flush();
            ms.Position = 0;
            return new BinaryReader(ms);
        }

        [Fact]
        public void LinkedChannelsAreReadBackPerLevelAndOldFilesHoldOneLevel()
        {
            LinkBlockManager links = new LinkBlockManager(2, 4);
            links.InsertOnGroup(3, 0, 1);
            links.InsertOnGroup(5, 0, 1);
            // Inserting channel 3 into group 2 on level 0 takes it out of group 1, as the read at
            // 331 confirms.
            links.InsertOnGroup(3, 0, 2);          // a channel is in one group only
            links.InsertOnGroup(7, 1, 0);

            LinkBlockManager read = new LinkBlockManager(2, 4);
            Assert.True(read.LoadFromFile_Binary(RevChange.LINKBLOCK_onPRESET, ApplicationTab.EQ_IN1, Reader(links.SaveInFile_Binary)));
            Assert.Equal(2, read.GetIdxGroupForCh(0, 3));
            Assert.Equal(1, read.GetIdxGroupForCh(0, 5));
            Assert.Equal(0, read.GetIdxGroupForCh(1, 7));
            // -1 means that channel 3 belongs to no group on level 1.
            Assert.Equal(-1, read.GetIdxGroupForCh(1, 3));

            // before links were kept per preset, the file held the groups of one level: every level gets them
            LinkBlockManager old = new LinkBlockManager(2, 4);
            // On level 1, GetGroup then returns group 0 with channels 4 and 6.
            old.LoadFromFile_Binary(RevChange.LINKBLOCK, ApplicationTab.EQ_IN1, Reader(bw => { bw.Write(1); bw.Write(2); bw.Write(4); bw.Write(6); }));
            List<int> chs = new List<int>();
            Assert.Equal(0, old.GetGroup(1, 6, ref chs));
            Assert.Equal(new List<int> { 4, 6 }, chs);

            // a file older than the output-module block holds no links for the block built as TAB_LIGHT_ROUTING
            Assert.True(old.LoadFromFile_Binary(RevChange.OUTMODULE_BLOCK - 1, ApplicationTab.TAB_LIGHT_ROUTING, Reader(bw => { })));
        }

        [Fact]
        public void GroupsAreReadBackWithTheirLabels()
        {
            GroupsManager groups = new GroupsManager(null);
            groups.GroupsList.Add(new GroupParams { ID = 4, label = "Stage" });
            groups.GroupsList.Add(new GroupParams { ID = 9, label = "Balcony" });
            groups.GroupsList[1].live[2].group_gain.gain = -6;

            GroupsManager read = new GroupsManager(null);
            // The IDs, the labels and a nested live gain value are all compared after loading.
            read.LoadFromFile(Reader(groups.SaveInFile), 2000);
            Assert.Equal(new[] { 4, 9 }, read.GroupsList.ConvertAll(g => g.ID));
            Assert.Equal("Balcony", read.GroupsList[1].label);
            Assert.Equal(-6, read.GroupsList[1].live[2].group_gain.gain);
        }
    }
}

namespace NorneNex.Tests
{
    // the product library the program ships beside it (NUCore.lib holding NUProduct_Lib.xml)
    public class ProductLibraryTests
    {
        [Fact]
        public void ProductLibraryBesideTheProgramGivesEachCodecItsModesAndChannels()
        {
            string dir = Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
            string xml = Path.Combine(Path.GetTempPath(), "NUProduct_Lib.xml"), lib = Path.Combine(dir, "NUCore.lib");
            File.WriteAllText(xml, "<NUProductLib><CodecAD ID=\"5\" Name=\"AD 4ch\"><Mode ID=\"2\" Name=\"Mic\"><Channel Ch=\"0\" IsDisabled=\"F\"/><Channel Ch=\"1\" IsDisabled=\"T\"/></Mode></CodecAD>"
                + "<CodecDA ID=\"3\" Name=\"DA\"/></NUProductLib>");
            // ProductManager is never asked to load explicitly, so it reads NUCore.lib beside the
            // program while it is being constructed.
            ContainerFileUtility.WriteContainer(1, xml, lib);
            try
            {
                ProductManager products = new ProductManager(null);
                Assert.Equal("AD 4ch", products.GetElement(LibElem.ADC, 5).name);
                // Channel 1 of mode 2 is marked IsDisabled="T". Asking for mode 1, which does not
                // exist, gives null, and so does ID 3, which is a DA codec and not an ADC.
                Assert.True(((Shared.ADCChannelParams)products.GetElementParams(LibElem.ADC, 5, 2, 1)).isDisabled);
                Assert.Null(products.GetElementParams(LibElem.ADC, 5, 1, 1));
                Assert.Null(products.GetElement(LibElem.ADC, 3));
            }
            finally
            {
                File.Delete(lib);
            }
        }
    }
}
