/*
 * A fixed ring of slots. RequestSlot marks the next slot ordered and returns its index, wrapping
 * to 0 after the last. FulfillSlot stores data at an index and lowers the pending count.
 */
namespace RapidHDL
{
    public class RequestSlots
    {
        public Slot[] Slots;

        private int iCapacity;
        private int iNextSlot;
        private int iRequestCount;
        private int iPendingCount;


        public RequestSlots(int piCapacity)
        {
            Slots = new Slot[piCapacity];
            for (int i = 0; i < piCapacity; i++) Slots[i] = new Slot();
            iNextSlot = 0;
            iCapacity = piCapacity;
            iRequestCount = 0;
            iPendingCount = 0;
        }

        /// <summary>
        /// The next index is handed out whether or not that slot was fulfilled; with capacity 3,
        /// successive calls return 0, 1, 2, 0.
        /// </summary>
        public int RequestSlot(int piID)
        {
            int iSlot = iNextSlot;

            Slots[iSlot].ID = piID; // id of the slot so we know who wants the memory
            Slots[iSlot].Ordered = true; // slot has been ordered, but not filled... yet.
            Slots[iSlot].Data = 0;
            Slots[iSlot].Fulfilled = false;

            iNextSlot++;
            if (!(iNextSlot < iCapacity)) iNextSlot = 0;

            iRequestCount++;
            iPendingCount++;

            return iSlot;
        }

        public bool FulfillSlot(int piSlot, int piData)
        {
            // Only indexes at or above capacity are rejected with false; the pending count drops
            // on each accepted call.
            if (!(piSlot < iCapacity)) return false;
            Slots[piSlot].Data = piData;
            Slots[piSlot].Ordered = false;
            Slots[piSlot].Fulfilled = true;
            iPendingCount--;
            return true;
        }


        public int RequestCount
        {
            get
            {
                return iRequestCount;
            }
        }


        public int PendingCount
        {
            get
            {
                return iPendingCount;
            }
        }



    }
}
