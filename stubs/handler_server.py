#!/usr/bin/env python3
"""Стенд веб-сервиса поставщика программы handler.ashx (лицензия, обновления, статистика) на 127.0.0.1.

python3 handler_server.py PORT VERSION STAT_FILE [UPDATE_FILE]
Токен лицензии (act=getLoginToken) стенд не выдаёт никогда: проверка лицензии всегда отказывает.
"""
import base64, json, sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import unquote

port, version, stat_file = int(sys.argv[1]), sys.argv[2], sys.argv[3]
update_file = sys.argv[4] if len(sys.argv) > 4 else None


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        path, _, query = self.path.partition('?')
        act, _, arg = unquote(query).partition('&')
        act = act[4:] if act.startswith('act=') else ''
        code = 200
        if not path.endswith('/handler.ashx'):
            code, res = 404, 'Не найдено'
        elif not act:
            res = 'Ошибка передачи параметров'
        elif act == 'getLoginToken':
            res = {'HasError': True, 'Message': 'Лицензия для организации не найдена'}
        elif act == 'getVersion':
            res = {'HasError': False, 'Message': version}
        elif act == 'getUpdate':
            try:
                res = {'HasError': False, 'Message': version, 'Result': base64.b64encode(open(update_file, 'rb').read()).decode()}
            except (TypeError, OSError):
                res = {'HasError': True, 'Message': 'Обновление не найдено'}
        elif act == 'setStat':
            try:
                json.loads(arg)
                with open(stat_file, 'a', encoding='utf-8') as f:
                    f.write(arg + '\n')
                res = {'HasError': False, 'Message': 'Статистика принята'}
            except ValueError:
                res = {'HasError': True, 'Message': 'Ошибка передачи параметров'}
        else:
            res = {'HasError': True, 'Message': 'Неизвестная операция ' + act}
        body = (res if isinstance(res, str) else json.dumps(res, ensure_ascii=False, separators=(',', ':'))).encode()
        self.send_response(code)
        self.send_header('Content-Type', 'text/plain; charset=utf-8')
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, *args):
        pass


HTTPServer(('127.0.0.1', port), Handler).serve_forever()
