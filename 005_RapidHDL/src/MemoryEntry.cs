/*
 * Describes one memory access. The address-only constructor builds a read with Data 0, and the
 * address-and-data constructor builds a write request. Both start with IsReady false.
 */
namespace RapidHDL {

public class MemoryEntry {
    public int Address;
    public uint Data;
    public bool IsReady;
    public bool WriteRequest;

    public MemoryEntry(int piAddress) {
        Address=piAddress;
        Data=0;
        IsReady=false;
        WriteRequest=false;
    }
    public MemoryEntry(int piAddress,uint piData) {
        Address=piAddress;
        Data=piData;
        IsReady=false;
        WriteRequest=true;
    }

}

}
