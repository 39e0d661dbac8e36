// Stand-in for the ADK ASIC cell library: the Leonardo stand-in's TOP_SYNTH.v uses no cells.
