[CDF] sample library file of HG-U133A
