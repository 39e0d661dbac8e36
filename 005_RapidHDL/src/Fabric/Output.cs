/*
 * Holds one named, fixed-width output port of a block and the node vector later attached to it.
 * The constructor records only the owner, name and width; the owning block's structure generation
 * supplies the vector through LinkNodeVector. ValidateStructure then checks that a vector exists
 * and that its width matches the declared width, returning an error string or an empty string.
 */
using System;

namespace RapidHDL.Fabric
{
    public class Output
    {
        private NodeVector nvNodeVector;
        private string sName;
        private int iWidth;
        private Block bkParentBlock;

        public Output(Block pbkParentBlock, string psName, int piWidth)
        {
            iWidth = piWidth;
            bkParentBlock = pbkParentBlock;
            sName = psName;
        }

        internal void LinkNodeVector(NodeVector pnvNodeVector)
        {
            nvNodeVector = pnvNodeVector;
        }

        public int Width
        {
            get
            {
                return iWidth;
            }
            set
            {
                iWidth = value;
            }
        }

        public NodeVector NodeVector
        {
            get
            {
                return nvNodeVector;
            }
        }

        public string Name
        {
            get
            {
                return sName;
            }
        }

        public string FullName
        {
            get
            {
                // Dots in the owner-qualified name become underscores, e.g. a port IR on a block
                // printed as CPU gives CPU.IR and then CPU_IR.
                return ToString().Replace('.', '_');
            }
        }

        public override string ToString()
        {
            return bkParentBlock.ToString() + "." + sName;
        }

        internal string ValidateStructure()
        {
            string sError = "";

            if (nvNodeVector == null)
                return SharedUtility.BuildError(this.ToString(), "Node Vector Is Null");

            // Width stays settable after linking, so this compares the current declared width with
            // the vector actually attached.
            if (iWidth != nvNodeVector.Width)
                return SharedUtility.BuildError(ToString(), "Node Vector Width is " + nvNodeVector.Width.ToString() + ", Expected " + iWidth.ToString());


            return "";
        }


    }



}
