// Stand-ins for outside plug-ins: placeholder until the vendor folders land.
