[CDF] sample array dropped by RemoveNetIxmelorEntry
