/*
 * Models an external IO point as a block whose IN and OUT have the same width and, once structure
 * is generated, share one node vector named "io_" plus the block name.
 */
namespace RapidHDL.Fabric
{
	public class ExternalIOBlock : Block
	{
		int iWidth;

		public ExternalIOBlock(string psName, int piWidth) : base(psName, "EXT_IO")
		{
			iWidth = piWidth;

			CreateOutput("OUT", piWidth);
			CreateInput("IN", piWidth);
		}


		internal override void GenerateStructure()
		{
			NodeVector nvExternalIO;
			nvExternalIO = new NodeVector(ParentComponent, "io_"+sName, iWidth);
			Inputs["IN"].LinkNodeVector(nvExternalIO);
			Outputs["OUT"].LinkNodeVector(nvExternalIO);
		}
	} // class ExternalIOBlock
} // namespace RapidHDL.Fabric
