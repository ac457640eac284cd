/*
 * Заменяет кабель до регистратора: Mono'вский SerialPort при открытии порта
 * управляет линиями модема (TIOCMBIS/TIOCMBIC/TIOCMGET/TIOCMSET), а псевдотерминал
 * (им stubs/recorder.py представляет регистратор) эти ioctl не поддерживает, и
 * порт не открывается. Библиотека подгружается через LD_PRELOAD и для терминала,
 * который отказал в этих четырёх ioctl, отвечает как кабель: линии запоминаются,
 * а CTS, DSR и CD всегда подняты.
 *
 * Сборка: gcc -shared -fPIC -o ptyfix.so stubs/ptyfix.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <termios.h>
#include <unistd.h>

static int lines = TIOCM_DTR | TIOCM_RTS;

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, ...) = 0;
	va_list ap;
	void *arg;
	int saved;
	int r;

	va_start(ap, request);
	arg = va_arg(ap, void *);
	va_end(ap);
	if (!real_ioctl)
		real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
	r = real_ioctl(fd, request, arg);
	if (r != -1)
		return r;
	if (request != TIOCMBIS && request != TIOCMBIC && request != TIOCMGET && request != TIOCMSET)
		return r;
	saved = errno;
	if (!isatty(fd)) {
		errno = saved;
		return r;
	}
	switch (request) {
	case TIOCMBIS: lines |= *(int *)arg; break;
	case TIOCMBIC: lines &= ~*(int *)arg; break;
	case TIOCMSET: lines = *(int *)arg; break;
	case TIOCMGET: *(int *)arg = lines | TIOCM_CTS | TIOCM_DSR | TIOCM_CD; break;
	}
	errno = 0;
	return 0;
}
