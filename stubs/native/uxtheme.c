/* Stand-in for uxtheme.dll (libuxtheme.so): no Windows visual style is active here. */
int IsThemeActive(void) { return 0; }
