#!/usr/bin/env python3
"""Stand-in for the tariff download server of XmlTariff (src/XmlTariff.cs),
http://tariffs.example/mobile/jsp/getDeviceXML.jsp: answers its requests from the XML files of this folder (or of
the folder given). The program's URL stays; it reaches this server as its proxy: http_proxy=http://127.0.0.1:PORT.
  ?start             start.xml           the countries: <countries version="1.0"><country id="" name=""/>...
  ?country=C         country_C.xml       the carriers of a country: <carrier id="" name=""/>...
  ?carrier=K         carrier_K.xml       the tariffs and data tariffs of a carrier: <tariff/>... <datatariff/>...
  ?tariff=T[&dTG=D]  tariff_T.xml        the tariff document tallenor_importXML reads (src/RalvatoUtils/importxml.c);
                                         with a data tariff, the <locationData> of datatariff_D.xml replace those
                                         of each of its locations
A file that is missing answers 404. Usage: tariffs.py PORT [FOLDER]
"""
import os, sys
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qsl

folder = sys.argv[2] if len(sys.argv) > 2 else os.path.dirname(os.path.abspath(__file__))

def path(key, value):
    return os.path.join(folder, key + ("_" + os.path.basename(value) if value else "") + ".xml")

class Tariffs(BaseHTTPRequestHandler):
    def do_GET(self):
        args = dict(parse_qsl(urlsplit(self.path).query, keep_blank_values=True))
        key = next((k for k in ("start", "country", "carrier", "tariff") if k in args), "")
        try:
            doc = ET.parse(path(key, args.get(key)))
            if args.get("dTG"):
                data = ET.parse(path("datatariff", args["dTG"])).getroot()
                for location in doc.getroot().iter("location"):
                    for old in location.findall("locationData"):
                        location.remove(old)
                    location.extend(data)
        except (OSError, ET.ParseError):
            self.send_error(404)
            return
        body = ET.tostring(doc.getroot(), encoding="utf-8", xml_declaration=True)
        self.send_response(200)
        self.send_header("Content-Type", "text/xml; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Tariffs).serve_forever()
