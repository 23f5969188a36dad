/*
 * Stand-in for Windows' SetSystemTime (kernel32.dll), loaded with LD_PRELOAD. It prints the UTC time
 * it is handed and returns TRUE; it never sets this machine's clock.
 */
#include <stdio.h>

typedef struct {
	unsigned short year, month, day_of_week, day, hour, minute, second, milliseconds;
} SYSTEMTIME;

int SetSystemTime(const SYSTEMTIME *time) {
	printf("SetSystemTime: %04u-%02u-%02u %02u:%02u:%02u.%03u UTC\n", time->year, time->month, time->day,
		time->hour, time->minute, time->second, time->milliseconds);
	fflush(stdout);
	return 1;
}
