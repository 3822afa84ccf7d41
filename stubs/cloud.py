"""Stand-in for the maker's cloud: its storage and error-reporting (SOAP 1.1) services.
python3 stubs/cloud.py PORT FOLDER: https://localhost:PORT, certificate made at start in FOLDER/cert.pem.
"""
import http.server, json, os, ssl, subprocess, sys, uuid
import xml.etree.ElementTree as ET
from base64 import b64decode
from urllib.parse import unquote

port, folder = int(sys.argv[1]), sys.argv[2]
os.makedirs(folder, exist_ok=True)
cert, key = os.path.join(folder, 'cert.pem'), os.path.join(folder, 'key.pem')
subprocess.run(['openssl', 'req', '-x509', '-newkey', 'rsa:2048', '-nodes', '-days', '1', '-subj', '/CN=localhost',
                '-keyout', key, '-out', cert], check=True, capture_output=True)

SOAP = '<s:Envelope xmlns:s="http://schemas.xmlsoap.org/soap/envelope/"><s:Body>%s</s:Body></s:Envelope>'
RESULT = ('<{0}Response xmlns="http://tempuri.org/"><{0}Result xmlns:a="http://schemas.datacontract.org/2004/07/'
          'CloudWeb.Reporting.v1.Services">{1}</{0}Result></{0}Response>')


def child(element, name):
    return next(e for e in element if e.tag.split('}')[-1] == name)


class Handler(http.server.BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'

    def answer(self, status, body, kind):
        self.send_response(status)
        self.send_header('Content-Type', kind)
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_POST(self):
        call = ET.fromstring(self.rfile.read(int(self.headers['Content-Length'])))[-1][0]
        operation = call.tag.split('}')[-1]
        if operation == 'ReportError':
            sample_id = uuid.uuid4().hex
            os.makedirs(os.path.join(folder, sample_id))
            with open(os.path.join(folder, sample_id, 'sample.xml'), 'wb') as file:
                file.write(ET.tostring(child(call, 'sample')))
            result = '<a:Code>Saved</a:Code><a:SampleId>%s</a:SampleId>' % sample_id
        else:
            sample = os.path.join(folder, os.path.basename(child(call, 'sampleId').text or ''))
            if not os.path.isfile(os.path.join(sample, 'sample.xml')):
                fault = '<s:Fault><faultcode>s:Client</faultcode><faultstring>Unknown sample</faultstring></s:Fault>'
                return self.answer(500, (SOAP % fault).encode(), 'text/xml; charset=utf-8')
            with open(os.path.join(sample, os.path.basename(child(call, 'name').text)), 'wb') as file:
                file.write(b64decode(child(call, 'bytes').text or ''))
            result = ''
        self.answer(200, (SOAP % RESULT.format(operation, result)).encode(), 'text/xml; charset=utf-8')

    def do_GET(self):
        kind, _, name = self.path.partition('/Storage/v2/')
        path = os.path.join(folder, os.path.basename(unquote(name)))
        if kind == '/files':
            with open(path, 'rb') as file:
                return self.answer(200, file.read(), 'application/octet-stream')
        if os.path.isfile(path):
            reply = {'success': True, 'result': 'https://%s/files/Storage/v2/%s' % (self.headers['Host'], name)}
        else:
            reply = {'success': False, 'code': 404, 'message': 'No file named %s in the storage' % unquote(name)}
        self.answer(200, json.dumps(reply).encode(), 'application/json')


server = http.server.ThreadingHTTPServer(('localhost', port), Handler)
context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.load_cert_chain(cert, key)
server.socket = context.wrap_socket(server.socket, server_side=True)
server.serve_forever()
