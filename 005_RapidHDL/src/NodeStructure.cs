// ****************************************************
// RapidHDL Constants
//
// Defines constants for the entire RapidHDL system
//
// ****************************************************


namespace RapidHDL
{
    // Node structure used for debuging
    public enum NodeStructure : int
    {
        /// <summary>
        /// Categories a node can be placed in while debugging the structure.
        /// </summary>
        Input,
        Output,
        Connection,
        Redundant,
        Mixed,
        /// <summary>
        /// For nodes that fit none of the other categories.
        /// </summary>
        Unknown
    };

}
