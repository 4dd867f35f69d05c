/*
 * Bundles a LockBlocks and a LockFeatures object. CopyFrom copies values into the existing
 * objects, while Reset replaces both with new instances, so references taken earlier stop tracking
 * this struct.
 */
namespace Shared
{
    public class LockStruct
    {
        public LockBlocks blocks;
        public LockFeatures features;

        public LockStruct()
        {
            blocks = new LockBlocks();
            features = new LockFeatures();
        }

        public void CopyFrom(LockStruct src)
        {
            blocks.CopyFrom(src.blocks);
            features.CopyFrom(src.features);
        }

        public void Reset()
        {
            blocks = new LockBlocks();
            features = new LockFeatures();
        }
    }
}
