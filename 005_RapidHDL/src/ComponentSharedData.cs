/*
 * Holds counters, flags and node-vector lists in public fields. The constructor starts both
 * counters at zero, both flags false and every list empty. Nothing here reads or updates them, so
 * their meaning is set by the code that uses this class.
 */
namespace RapidHDL {
using System.Collections;

public class ComponentSharedData {
    public int IdenticalVerilogWrittenCount;
    public int DifferentVerilogWrittenCount;
    public bool IsVerilogWritten;
    public bool IsGeneralStructureVerified;
    public ArrayList InputNodeVectors;
    public ArrayList OutputNodeVectors;
    public ArrayList ConnectionOnlyNodeVectors;
    public ArrayList RedundantNodeVectors;

    public ComponentSharedData() {
        IsVerilogWritten=false;
        IsGeneralStructureVerified=false;
        InputNodeVectors=new ArrayList();
        OutputNodeVectors=new ArrayList();
        ConnectionOnlyNodeVectors=new ArrayList();
        RedundantNodeVectors=new ArrayList();
        IdenticalVerilogWrittenCount=0;
        DifferentVerilogWrittenCount=0;
    }
}
}
