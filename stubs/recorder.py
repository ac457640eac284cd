#!/usr/bin/env python3
"""Заменяет сам регистратор (прибор на конце последовательной линии).

Открывает псевдотерминал и делает его видимым под именем последовательного порта
(символьная ссылка, по умолчанию /dev/ttyUSB0, на подчинённую сторону pty), которое
перечисляет SerialPort.GetPortNames() в Mono. Отвечает на посылки для своего адреса
так, как их оформляет COM_port (src/SELVETIX/COM_port.cs):

  запрос  ":<адрес>;<команда>;<объект><параметр>;[<значение>;]" и '\\r'
  ответ   "!<адрес>;<команда>;<данные>;" и '\\r'

Текст на линии в кодировке cp1251. Команды: 37 - чтение, 38 - запись;
запись в "000000" выбирает таблицу (00 платы, 01 перья, 02 события, 03 экраны,
04 пользователи, 05 отчёты). Параметры хранятся по ключу (таблица, объект, параметр),
где параметр - последние 4 символа поля адреса, объект - всё, что перед ними, а таблица -
последняя выбранная (в начале 00). Запись сохраняет значение и отвечает $0
(запись в параметр "ro" - $4, EPERM), чтение отвечает сохранённым значением или
$7 (ENOENT, нет такой записи), непонятная посылка - $2 (EINVALCMD). На посылки для
другого адреса ответа нет.

Начальная таблица параметров - из stubs/recorder.dat (формат описан в его начале).
Порту нужна stubs/ptyfix.c, загруженная через LD_PRELOAD в программу (без неё Mono
не откроет pty).

Запуск: python3 stubs/recorder.py [--port /dev/ttyUSB0] [--address 1] [--data stubs/recorder.dat]
Когда ссылка создана, печатает "ready <порт>"; по SIGTERM/SIGINT удаляет ссылку и выходит.
"""
import argparse
import os
import select
import signal
import sys
import tty

ENCODING = 'cp1251'
TERMINATOR = b'\r'
REPLY_MARKER = '!'
TABLE_FIELD = '000000'

# коды COMerr (src/SELVETIX/COMerr.cs)
EZERO = 0
EINVALCMD = 2
EPERM = 4
ENOENT = 7


def load_table(path):
    """Читает recorder.dat: {(таблица, объект, параметр): [значение, только_чтение]}."""
    table = {}
    with open(path, encoding='utf-8') as f:
        for number, line in enumerate(f, 1):
            line = line.rstrip('\r\n')
            if not line.strip() or line.lstrip().startswith('#'):
                continue
            parts = line.split(' ', 4)
            if len(parts) < 4 or parts[3] not in ('rw', 'ro'):
                raise ValueError('%s:%d: ожидается "<таблица> <объект> <параметр> <rw|ro> <значение>"'
                                 % (path, number))
            value = parts[4] if len(parts) > 4 else ''
            table[(parts[0].upper(), parts[1].upper(), parts[2].upper())] = [value, parts[3] == 'ro']
    return table


class Recorder:
    def __init__(self, address, table):
        self.address = address
        self.table = table
        self.current = '00'

    def answer(self, parcel):
        """Ответ на одну посылку (без '\\r') или None, если отвечать не надо."""
        if not parcel.startswith(':'):
            return None
        parts = parcel[1:].split(';', 3)
        try:
            if int(parts[0]) != self.address:
                return None
        except ValueError:
            return None
        if len(parts) < 4:
            return self.reply(parts, '$%d' % EINVALCMD)
        addr, cmd, field, rest = parts
        field = field.upper()
        if len(field) < 5:
            return self.reply(parts, '$%d' % EINVALCMD)
        key = (self.current, field[:-4], field[-4:])
        if cmd == '37' and rest == '':
            entry = self.table.get(key)
            if entry is None:
                return self.reply(parts, '$%d' % ENOENT)
            return self.reply(parts, entry[0])
        if cmd == '38' and rest.endswith(';'):
            value = rest[:-1]
            if field == TABLE_FIELD:
                self.current = value.upper()
                return self.reply(parts, '$%d' % EZERO)
            entry = self.table.get(key)
            if entry is not None and entry[1]:
                return self.reply(parts, '$%d' % EPERM)
            self.table[key] = [value, False]
            return self.reply(parts, '$%d' % EZERO)
        return self.reply(parts, '$%d' % EINVALCMD)

    @staticmethod
    def reply(parts, data):
        return '%s%s;%s;%s;' % (REPLY_MARKER, parts[0], parts[1] if len(parts) > 1 else '', data)


def main():
    here = os.path.dirname(os.path.abspath(__file__))
    ap = argparse.ArgumentParser(description='Регистратор на псевдотерминале')
    ap.add_argument('--port', default='/dev/ttyUSB0', help='имя порта (ссылка на pty)')
    ap.add_argument('--address', type=int, default=1, help='адрес прибора на линии')
    ap.add_argument('--data', default=os.path.join(here, 'recorder.dat'), help='начальная таблица параметров')
    args = ap.parse_args()

    recorder = Recorder(args.address, load_table(args.data))

    master, slave = os.openpty()
    tty.setraw(slave)
    # своя копия подчинённой стороны держит pty открытым, пока программа закрывает и открывает порт
    if os.path.islink(args.port):
        os.unlink(args.port)
    os.symlink(os.ttyname(slave), args.port)

    def stop(signum, frame):
        raise SystemExit(0)
    signal.signal(signal.SIGTERM, stop)
    signal.signal(signal.SIGINT, stop)

    try:
        print('ready', args.port, flush=True)
        buf = b''
        while True:
            select.select([master], [], [])
            buf += os.read(master, 4096)
            while TERMINATOR in buf:
                raw, buf = buf.split(TERMINATOR, 1)
                ans = recorder.answer(raw.decode(ENCODING, 'replace').lstrip('\n'))
                if ans is not None:
                    os.write(master, ans.encode(ENCODING, 'replace') + TERMINATOR)
    finally:
        if os.path.islink(args.port) and os.readlink(args.port) == os.ttyname(slave):
            os.unlink(args.port)


if __name__ == '__main__':
    sys.exit(main())
