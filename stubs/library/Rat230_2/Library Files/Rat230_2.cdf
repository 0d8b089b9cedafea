[CDF] sample library file of Rat230_2
