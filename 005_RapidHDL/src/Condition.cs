/*
 * Builds a one-bit output that is the OR of the added inputs. All And inputs are first combined
 * into a single AND term that joins the OR list. Adding the same vector object twice has no
 * effect.
 */
using System;
using System.Collections;

namespace RapidHDL
{
	//*****************************************************

	public class Condition:Component
	{
		public NodeVector OutputNodes;

		private ArrayList alAnds;
		private ArrayList alOrs;

		//*****************************************************

		public Condition (Component poParentComponent, string psName):base(poParentComponent, psName)
		{
			OutputNodes = CreateNodeVector("CONDITION_O", 1);

			alAnds = new ArrayList();
			alOrs = new ArrayList();
		}

		//*****************************************************

		public void Or(NodeVector pnvIn)
		{
			if (!alOrs.Contains(pnvIn))
				alOrs.Add(pnvIn);
		}

		public void And(NodeVector pnvIn)
		{
			if (!alAnds.Contains(pnvIn))
				alAnds.Add(pnvIn);
		}

		//*****************************************************

		public override void GenerateStructure ()
		{
			// First checks to see whether there were any ands.

			if (alAnds.Count > 0)
			{
				if (alAnds.Count == 1) // Stuff it!
				{
					// A single And input needs no gate and goes straight into the OR list.
					Or((NodeVector)alAnds[0]);
				}
				else
				{
					Or(Operators.AND(this, (NodeVector[])alAnds.ToArray(typeof(NodeVector))));
				}

			}
			
			if (alOrs.Count == 0) // There were no conditions, so we just pass zero
			{
				// With no inputs at all, the output is tied to constant 0.
				OutputNodes.Join(0);
			}
			else
				if (alOrs.Count == 1) // No sweat!
				{
					// A single input is wired straight through, with no OR gate.
					OutputNodes.Connection = (NodeVector)alOrs[0];
				}
				else
				{
					OutputNodes.Connection = Operators.OR(this, (NodeVector[])alOrs.ToArray(typeof(NodeVector)));
				}
		}
	}


}
