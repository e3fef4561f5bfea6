/*
 * Loads the "trajectories" binary resource into a jagged array of shorts. It reads the layout
 * Sampler.WriteBinary produces: an Int32 entry count, then for each entry an Int16 length followed
 * by that many Int16 values.
 */
using UnityEngine;
using System.IO;


namespace Assets.Scripts.sampler
{
	public class SamplerDataParser 
	{
        //short vectors of arrays
		public short[][] trajectories;
		
        public SamplerDataParser()
		{
		
        }

        public void ParseFile()
        {
            //load resources file
            TextAsset textAsset = Resources.Load("trajectories") as TextAsset;
            Stream stream = new MemoryStream(textAsset.bytes);

            BinaryReader reader = new BinaryReader(stream);

            int vectorLength = reader.ReadInt32();

            trajectories = new short[vectorLength][];

            for (int i = 0; i < vectorLength; i++)
            {
                // The stored length counts only the values after it, so an entry written as
                // 3,-1,-1,1 yields the array {-1,-1,1}.
                short elementLength = reader.ReadInt16();

                short[] elementData = new short[elementLength];

                for (int j = 0; j < elementLength; j++)
                {
                    elementData[j] = reader.ReadInt16();
                }

                trajectories[i] = elementData;
            }
        }
	}
}
