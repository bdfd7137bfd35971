/* Stand-in for urlmon.dll (liburlmon.so): there is no embedded browser whose features could be set; reports S_OK. */
int CoInternetSetFeatureEnabled(int feature, unsigned int flags, int enable) { return 0; }
