#!/usr/bin/env python3
# Stand-in for the web services of CyraVel's web modules, on 127.0.0.1: map tiles (Bing/Google Maps pages), an OSM Nominatim geocoder and a GeoNames nearby-places service over a small table of its own.
"""
Usage: server.py [PORT]  (0 or none: a free port; the port is printed as the first line)

  /tiles/Z/X/Y.png                   a 256 x 256 PNG tile: a grid with "Z/X/Y" written on it
  /bing/maps?cp=LAT~LON&lvl=Z        the Bing Maps page: redirects to the tile of that point and level
  /google/maps/@LAT,LON,ALTm...      the Google Maps page: redirects to the tile of that point, at the level whose
                                     pixels are ALT / 537 metres (as Bing's: round(log2(156543.04 / metres a pixel)))
  /search?q=NAME                     Nominatim search (XML): the places whose name contains NAME
  /reverse?lat=LAT&lon=LON           Nominatim reverse geocoding (XML): the nearest place
  /findNearbyPlaceNameJSON?lat=LAT&lng=LON&radius=KM
                                     GeoNames: the places within radius km, nearest first
  /requests                          the paths asked so far, one a line
"""
import http.server
import math
import struct
import sys
import urllib.parse
import zlib
from xml.sax.saxutils import quoteattr

PLACES = [  # name, lat, lon
    ("Berlin", 52.5200, 13.4050),
    ("Hamburg", 53.5511, 9.9937),
    ("Munich", 48.1372, 11.5756),
    ("Ingolstadt", 48.7665, 11.4258),
    ("Freising", 48.4029, 11.7488),
]

FONT = {  # 3 x 5 pixels, rows of bits
    "0": (7, 5, 5, 5, 7), "1": (2, 6, 2, 2, 7), "2": (7, 1, 7, 4, 7), "3": (7, 1, 7, 1, 7), "4": (5, 5, 7, 1, 1),
    "5": (7, 4, 7, 1, 7), "6": (7, 4, 7, 5, 7), "7": (7, 1, 1, 1, 1), "8": (7, 5, 7, 5, 7), "9": (7, 5, 7, 1, 7),
    "/": (1, 1, 2, 4, 4),
}
requests = []


def km(lat1, lon1, lat2, lon2):
    p1, p2 = math.radians(lat1), math.radians(lat2)
    a = math.sin((p2 - p1) / 2) ** 2 + math.cos(p1) * math.cos(p2) * math.sin(math.radians(lon2 - lon1) / 2) ** 2
    return 2 * 6371.0 * math.asin(math.sqrt(a))


def tile_of(lat, lon, z):
    n = 2 ** z
    x = int((lon + 180) / 360 * n)
    y = int((1 - math.asinh(math.tan(math.radians(lat))) / math.pi) / 2 * n)
    return min(max(x, 0), n - 1), min(max(y, 0), n - 1)


def tile_png(text):
    size, scale = 256, 4
    pixels = [[255] * size for _ in range(size)]
    for i in range(size):
        for j in range(0, size, 32):
            pixels[i][j] = pixels[j][i] = 0 if j == 0 else 160
    for k, ch in enumerate(text):
        for r, bits in enumerate(FONT.get(ch, (0,) * 5)):
            for c in range(3):
                if bits >> (2 - c) & 1:
                    for dy in range(scale):
                        for dx in range(scale):
                            pixels[16 + r * scale + dy][16 + (k * 4 + c) * scale + dx] = 0
    raw = b"".join(b"\0" + bytes(row) for row in pixels)
    chunk = lambda kind, data: struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data))
    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", size, size, 8, 0, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(raw)) + chunk(b"IEND", b""))


class Handler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        requests.append(self.path)
        url = urllib.parse.urlparse(self.path)
        q = {k: v[0] for k, v in urllib.parse.parse_qs(url.query).items()}
        parts = url.path.strip("/").split("/")
        if parts[0] == "tiles" and len(parts) == 4:
            return self.reply(tile_png("/".join([parts[1], parts[2], parts[3].split(".")[0]])), "image/png")
        if url.path == "/bing/maps":
            lat, lon = map(float, q["cp"].split("~"))
            return self.tile_redirect(lat, lon, int(q["lvl"]))
        if parts[0] == "google" and len(parts) > 2 and parts[2].startswith("@"):
            lat, lon, alt = parts[2][1:].rstrip("m").split(",")
            return self.tile_redirect(float(lat), float(lon), round(math.log2(156543.04 * 537 / float(alt))))
        if url.path == "/search":
            found = [p for p in PLACES if q.get("q", "").lower() in p[0].lower()]
            return self.reply(self.xml("searchresults", found, "place"), "text/xml")
        if url.path == "/reverse":
            lat, lon = float(q["lat"]), float(q["lon"])
            nearest = min(PLACES, key=lambda p: km(lat, lon, p[1], p[2]))
            body = ('<?xml version="1.0" encoding="UTF-8"?><reversegeocode><result lat="%s" lon="%s">%s</result>'
                    '<addressparts><city>%s</city></addressparts></reversegeocode>' % (nearest[1], nearest[2], nearest[0], nearest[0]))
            return self.reply(body.encode(), "text/xml")
        if url.path == "/findNearbyPlaceNameJSON":
            lat, lon, radius = float(q["lat"]), float(q["lng"]), float(q.get("radius", "10"))
            near = sorted((km(lat, lon, p[1], p[2]), p) for p in PLACES if km(lat, lon, p[1], p[2]) <= radius)
            items = ",".join('{"name":"%s","lat":%s,"lng":%s,"distance":%.3f}' % (p[0], p[1], p[2], d) for d, p in near)
            return self.reply(('{"geonames":[%s]}' % items).encode(), "application/json")
        if url.path == "/requests":
            return self.reply("".join(r + "\n" for r in requests[:-1]).encode(), "text/plain")
        self.send_error(404)

    def xml(self, root, places, element):
        items = "".join('<%s place_id="%d" lat="%s" lon="%s" display_name=%s class="place" type="city"/>'
                        % (element, i + 1, p[1], p[2], quoteattr(p[0])) for i, p in enumerate(places))
        return ('<?xml version="1.0" encoding="UTF-8"?><%s>%s</%s>' % (root, items, root)).encode()

    def tile_redirect(self, lat, lon, z):
        x, y = tile_of(lat, lon, z)
        self.send_response(302)
        self.send_header("Location", "/tiles/%d/%d/%d.png" % (z, x, y))
        self.send_header("Content-Length", "0")
        self.end_headers()

    def reply(self, body, content_type):
        self.send_response(200)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, *args):
        pass


if __name__ == "__main__":
    server = http.server.ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 0), Handler)
    print(server.server_address[1], flush=True)
    server.serve_forever()
