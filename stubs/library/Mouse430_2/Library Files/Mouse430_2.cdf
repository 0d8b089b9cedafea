[CDF] sample library file of Mouse430_2
