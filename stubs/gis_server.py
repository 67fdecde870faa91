#!/usr/bin/env python3
"""Стенд сервиса запросов о задолженности ГИС ЖКХ (за stunnel) на 127.0.0.1.

python3 gis_server.py PORT DATA.json STATE.json
DATA.json: {"orgPPAGUID": "...", "subrequests": [{"subrequestGUID", "requestGUID", "requestNumber",
"sentDate" (ГГГГ-ММ-ДД или today-N), "fiasHouseGUID", "address", "addressDetails", "responseStatus"}]}
STATE.json (ведёт сам): {"answers": {subrequestGUID: ответ}, "uploads": {uploadID: файл}}.
Подпись - как у стенда stubs/Xades.
"""
import base64, datetime, hashlib, json, os, sys, uuid
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import unquote
from xml.sax.saxutils import escape

NS = {'soapenv': 'http://schemas.xmlsoap.org/soap/envelope/', 'base': 'http://dom.gosuslugi.ru/schema/integration/base/',
      'drs': 'http://dom.gosuslugi.ru/schema/integration/drs/', 'ds': 'http://www.w3.org/2000/09/xmldsig#'}
DECL = ' '.join('xmlns:%s="%s"' % kv for kv in NS.items())
PAGE = 100
port, data_file, state_file = int(sys.argv[1]), sys.argv[2], sys.argv[3]
data = json.load(open(data_file, encoding='utf-8'))
state = json.load(open(state_file, encoding='utf-8')) if os.path.exists(state_file) else {'answers': {}, 'uploads': {}}
messages = {}  # MessageGUID -> [число запросов getState, результат]


class Fault(Exception):
    pass


def save():
    json.dump(state, open(state_file, 'w', encoding='utf-8'), ensure_ascii=False, indent=1)


def sent_date(s):
    return datetime.date.today() - datetime.timedelta(int(s[6:] or 0)) if s.startswith('today') else datetime.date.fromisoformat(s)


def text(el, path):
    return (el.findtext(path, '', NS) or '').strip()


def check_signature(req):
    sig = req.find('ds:Signature', NS)
    if req.get('Id') != 'signed-data-container' or sig is None or list(req)[0] is not sig:
        raise Fault('Запрос не подписан')
    thumb = text(sig, 'ds:KeyInfo/ds:KeyName')
    req.text = (req.text or '') + (sig.tail or '')
    req.remove(sig)
    content = ''.join(req.itertext())
    digest = base64.b64encode(hashlib.sha256((content + thumb).encode()).digest()).decode()
    if not thumb or digest != text(sig, 'ds:SignedInfo/ds:Reference/ds:DigestValue'):
        raise Fault('Неверная подпись запроса')


def status(s):
    return 'Sent' if s['subrequestGUID'] in state['answers'] else s.get('responseStatus', 'NotSent')


def export(req):
    start, end = sent_date(text(req, 'drs:periodOfSendingRequest/base:startDate')), sent_date(text(req, 'drs:periodOfSendingRequest/base:endDate'))
    want = text(req, 'drs:responseStatus')
    rows = [s for s in data['subrequests'] if start <= sent_date(s['sentDate']) <= end and (not want or status(s) == want)]
    first = text(req, 'drs:exportSubrequestGUID')
    if first:
        guids = [s['subrequestGUID'] for s in rows]
        if first not in guids:
            return '<base:ErrorMessage><base:ErrorCode>INT002012</base:ErrorCode><base:Description>Подзапрос %s не найден</base:Description></base:ErrorMessage>' % escape(first)
        rows = rows[guids.index(first):]
    out = ''
    for s in rows[:PAGE]:
        e = {k: escape(str(s.get(k, ''))) for k in s}
        out += ('<drs:subrequestData><drs:subrequestGUID>%(subrequestGUID)s</drs:subrequestGUID><drs:requestInfo>'
                '<drs:requestGUID>%(requestGUID)s</drs:requestGUID><drs:requestNumber>%(requestNumber)s</drs:requestNumber>'
                % e + '<drs:sentDate>%s</drs:sentDate>' % sent_date(s['sentDate']) +
                '<drs:housingFundObject><drs:fiasHouseGUID>%(fiasHouseGUID)s</drs:fiasHouseGUID><drs:address>%(address)s</drs:address>'
                '<drs:addressDetails>%(addressDetails)s</drs:addressDetails></drs:housingFundObject></drs:requestInfo></drs:subrequestData>' % e)
    paged = ('<drs:nextSubrequestGUID>%s</drs:nextSubrequestGUID>' % rows[PAGE]['subrequestGUID']) if len(rows) > PAGE else '<drs:lastPage>true</drs:lastPage>'
    return out + '<drs:pagedOutput>%s</drs:pagedOutput>' % paged


def action_error(a):
    known = {s['subrequestGUID']: s for s in data['subrequests']}
    guid = text(a, 'drs:subrequestGUID')
    if guid not in known or status(known[guid]) == 'Sent':
        return 'SRV006000', 'Подзапрос %s не найден или ответ на него уже отправлен' % guid
    if text(a, 'drs:responseData/drs:hasDebt') == 'true' and a.find('drs:responseData/drs:debtInfo/drs:person', NS) is None:
        return 'SRV006001', 'При наличии задолженности должны быть указаны сведения о должнике'
    for att in a.iterfind('.//drs:attachment', NS):
        up = state['uploads'].get(text(att, 'base:Attachment/base:AttachmentGUID'))
        if up is None or up['hash'] != text(att, 'base:AttachmentHASH'):
            return 'SRV006002', 'Вложение не найдено или не совпадает хэш: ' + text(att, 'base:Name')
    return None


def import_responses(req):
    out = ''
    for a in req.iterfind('drs:action', NS):
        tg = '<base:TransportGUID>%s</base:TransportGUID>' % escape(text(a, 'base:TransportGUID'))
        err = action_error(a)
        if err:
            out += '<drs:importResult>%s<base:Error><base:ErrorCode>%s</base:ErrorCode><base:Description>%s</base:Description></base:Error></drs:importResult>' % ((tg,) + tuple(map(escape, err)))
            continue
        rd = a.find('drs:responseData', NS)
        state['answers'][text(a, 'drs:subrequestGUID')] = {
            'hasDebt': text(rd, 'drs:hasDebt') == 'true',
            'person': {c.tag.split('}')[1]: (c.text or '') for c in rd.iterfind('drs:debtInfo/drs:person/*', NS)},
            'attachments': [text(t, 'base:Attachment/base:AttachmentGUID') for t in rd.iterfind('.//drs:attachment', NS)],
            'additionalInfo': text(rd, 'drs:additionalInfo'), 'executorGUID': text(rd, 'drs:executorGUID')}
        out += '<drs:importResult>%s<base:GUID>%s</base:GUID></drs:importResult>' % (tg, uuid.uuid4())
    save()
    return out


class Handler(BaseHTTPRequestHandler):
    def answer(self, code, body, ctype='text/xml; charset=utf-8', headers=()):
        body = body.encode()
        self.send_response(code)
        self.send_header('Content-Type', ctype)
        self.send_header('Content-Length', str(len(body)))
        self.send_header('Connection', 'close')
        for h in headers:
            self.send_header(*h)
        self.end_headers()
        self.wfile.write(body)

    def envelope(self, body):
        self.answer(200, '<soapenv:Envelope %s><soapenv:Body>%s</soapenv:Body></soapenv:Envelope>' % (DECL, body))

    def do_GET(self):
        if self.path.endswith('?wsdl'):
            self.answer(200, '<definitions xmlns="http://schemas.xmlsoap.org/wsdl/" name="DebtRequestsAsync"/>')
        else:
            self.answer(404, 'not found', 'text/plain')

    def do_PUT(self):
        body = self.rfile.read(int(self.headers.get('Content-Length', 0)))
        if self.headers.get('X-Upload-Dataprovider-Id') != data['orgPPAGUID']:
            return self.answer(403, 'Поставщик данных не найден', 'text/plain; charset=utf-8')
        uid = str(uuid.uuid4())
        state['uploads'][uid] = {'name': unquote(self.headers.get('X-Upload-Filename', '')), 'size': len(body), 'hash': hashlib.sha256(body).hexdigest()}
        save()
        self.answer(200, '', 'text/plain', [('X-Upload-UploadID', uid)])

    def do_POST(self):
        try:
            env = ET.fromstring(self.rfile.read(int(self.headers.get('Content-Length', 0))))
            if text(env, 'soapenv:Header/base:RequestHeader/base:orgPPAGUID') != data['orgPPAGUID']:
                raise Fault('Организация с указанным orgPPAGUID не зарегистрирована')
            req = list(env.find('soapenv:Body', NS))[0]
            action = self.headers.get('SOAPAction', '').strip('"')
            if action == 'urn:getState':
                m = messages.get(text(req, 'base:MessageGUID'))
                if m is None:
                    raise Fault('Сообщение не найдено')
                m[0] += 1
                st = 2 if m[0] == 1 else 3
                return self.envelope('<drs:getStateResult><base:RequestState>%d</base:RequestState>%s</drs:getStateResult>' % (st, m[1] if st == 3 else ''))
            if action not in ('urn:exportDSRs', 'urn:importResponses'):
                raise Fault('Неизвестная операция ' + action)
            check_signature(req)
            result = export(req) if action == 'urn:exportDSRs' else import_responses(req)
            guid = str(uuid.uuid4())
            messages[guid] = [0, result]
            self.envelope('<base:AckRequest><base:Ack><base:MessageGUID>%s</base:MessageGUID><base:RequesterMessageGUID>%s</base:RequesterMessageGUID></base:Ack></base:AckRequest>'
                          % (guid, escape(text(env, 'soapenv:Header/base:RequestHeader/base:MessageGUID'))))
        except (Fault, ET.ParseError, IndexError) as e:
            self.answer(500, '<soapenv:Envelope %s><soapenv:Body><soapenv:Fault><faultcode>soapenv:Client</faultcode><faultstring>%s</faultstring></soapenv:Fault></soapenv:Body></soapenv:Envelope>' % (DECL, escape(str(e))))

    def log_message(self, *args):
        pass


HTTPServer(('127.0.0.1', port), Handler).serve_forever()
