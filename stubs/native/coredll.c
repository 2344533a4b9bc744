/* Stand-in for Windows CE's coredll: the calls the list view (gridlines.cs) and the
   screen-off menu item (ScreenState.cs) make. There is no native list view here. */
#include <stdio.h>

int GetFocus(void)
{
	return 0;
}

int SendMessageW(int hWnd, int wMsg, int wParam, int lParam)
{
	return 0;
}

int SetSystemPowerState(const char *state, int flags, int options)
{
	fprintf(stderr, "coredll: SetSystemPowerState flags=0x%x options=0x%x\n", flags, options);
	fflush(stderr);
	return 0;
}
