#!/usr/bin/env python3
# Stand-in for the web services of CyraVel's web modules, on 127.0.0.1: map tiles (Bing/Google Maps pages), an OSM Nominatim geocoder and a GeoNames nearby-places service over a small table of its own, a Google 3D Tiles service and a plain (Cesium) 3D Tiles tileset over a tileset it builds, and an OpenWeatherMap forecast whose cloud cover follows a rule of its own.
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
  /v1/3dtiles/root.json?key=KEY      Google 3D Tiles: the root tileset, 2 x 2 tiles of 0.1 degrees from 11 E 48 N (boxes in
                                     ECEF), whose contents name the session
  /v1/3dtiles/files/I_J.glb?key=KEY&session=S
                                     the tile's model (glTF binary): a flat square over tile I (east), J (north)
  /data/2.5/forecast?lat=LAT&lon=LON&appid=KEY
                                     OpenWeatherMap 5 day / 3 hour forecast (JSON): 40 steps "dt" 3 hours apart from the
                                     3-hour mark (UTC) at or before the request, "clouds": {"all": cloud_cover(LAT, LON, dt)}
  /3dtiles/tileset.json              a plain 3D Tiles tileset (as Cesium serves them, no key): the same tiles, whose
                                     contents are named relative to it
  /3dtiles/I_J.glb                   that tile's model
  /requests                          the paths asked so far, one a line
"""
import http.server
import math
import struct
import sys
import time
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
TILES = (11.0, 48.0, 0.1, 2)  # west, south, size in degrees, tiles a side
SESSION = "cv-session"


def km(lat1, lon1, lat2, lon2):
    p1, p2 = math.radians(lat1), math.radians(lat2)
    a = math.sin((p2 - p1) / 2) ** 2 + math.cos(p1) * math.cos(p2) * math.sin(math.radians(lon2 - lon1) / 2) ** 2
    return 2 * 6371.0 * math.asin(math.sqrt(a))


def cloud_cover(lat, lon, dt):
    """The forecast's cloud cover in percent: tenths of a degree of latitude and longitude plus the 3-hour steps since
    1970, modulo 101."""
    return (round(abs(lat) * 10) + round(abs(lon) * 10) + dt // 10800) % 101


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


def ecef(lon, lat, h=0.0):
    a, e2 = 6378137.0, 6.69437999014e-3
    lo, la = math.radians(lon), math.radians(lat)
    n = a / math.sqrt(1 - e2 * math.sin(la) ** 2)
    return ((n + h) * math.cos(la) * math.cos(lo), (n + h) * math.cos(la) * math.sin(lo), (n * (1 - e2) + h) * math.sin(la))


def tile_box(i, j):
    """The 3D Tiles box (centre, then the east, north and up half axes) of tile i, j, from 50 m below to 50 m above the
    ellipsoid."""
    west, south, size, _ = TILES
    w, s, e, n = west + i * size, south + j * size, west + (i + 1) * size, south + (j + 1) * size
    cx, cy = (w + e) / 2, (s + n) / 2
    centre = ecef(cx, cy)
    half = lambda p, q: [(b - a) / 2 for a, b in zip(p, q)]
    east, north = half(ecef(w, cy), ecef(e, cy)), half(ecef(cx, s), ecef(cx, n))
    up = [50 * c / math.sqrt(sum(d * d for d in centre)) for c in centre]
    return list(centre) + east + north + up


def tileset(uri="/v1/3dtiles/files/%d_%d.glb?session=" + SESSION):
    _, _, _, count = TILES
    children = ['{"boundingVolume":{"box":%s},"geometricError":0,"refine":"REPLACE","content":{"uri":"%s"}}'
                % (tile_box(i, j), uri % (i, j)) for j in range(count) for i in range(count)]
    whole = [c * count for c in tile_box(0, 0)]  # a box around all: the first tile's, as large as the whole grid
    whole[:3] = [sum(c) / 4 for c in zip(*(tile_box(i, j)[:3] for i in (0, count - 1) for j in (0, count - 1)))]
    return ('{"asset":{"version":"1.0"},"geometricError":10000,"root":{"boundingVolume":{"box":%s},"geometricError":5000,'
            '"refine":"REPLACE","children":[%s]}}' % (whole, ",".join(children))).encode()


def tile_glb(i, j):
    """A glTF binary of one flat square over tile i, j, in ECEF metres, its corners relative to the tile's centre."""
    west, south, size, _ = TILES
    centre = ecef(west + (i + 0.5) * size, south + (j + 0.5) * size)
    corners = [[c - o for c, o in zip(ecef(west + (i + di) * size, south + (j + dj) * size), centre)] for di, dj in ((0, 0), (1, 0), (1, 1), (0, 1))]
    positions = b"".join(struct.pack("<3f", *c) for c in corners)
    data = positions + struct.pack("<6H", 0, 1, 2, 0, 2, 3)
    gltf = ('{"asset":{"version":"2.0"},"scene":0,"scenes":[{"nodes":[0]}],"nodes":[{"mesh":0,"translation":%s}],'
            '"meshes":[{"primitives":[{"attributes":{"POSITION":0},"indices":1}]}],"buffers":[{"byteLength":%d}],'
            '"bufferViews":[{"buffer":0,"byteLength":48,"target":34962},{"buffer":0,"byteOffset":48,"byteLength":12,"target":34963}],'
            '"accessors":[{"bufferView":0,"componentType":5126,"count":4,"type":"VEC3","min":%s,"max":%s},'
            '{"bufferView":1,"componentType":5123,"count":6,"type":"SCALAR"}]}'
            % (list(centre), len(data), [min(c[k] for c in corners) for k in range(3)], [max(c[k] for c in corners) for k in range(3)]))
    js = gltf.encode() + b" " * (-len(gltf) % 4)
    return (struct.pack("<4sII", b"glTF", 2, 12 + 8 + len(js) + 8 + len(data)) + struct.pack("<I4s", len(js), b"JSON") + js
            + struct.pack("<I4s", len(data), b"BIN\0") + data)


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
        if url.path == "/v1/3dtiles/root.json" and q.get("key"):
            return self.reply(tileset(), "application/json")
        if parts[:3] == ["v1", "3dtiles", "files"] and q.get("key") and q.get("session") == SESSION:
            i, j = map(int, parts[3].split(".")[0].split("_"))
            return self.reply(tile_glb(i, j), "model/gltf-binary")
        if url.path == "/data/2.5/forecast" and q.get("appid"):
            lat, lon, first = float(q["lat"]), float(q["lon"]), int(time.time()) // 10800 * 10800
            steps = ",".join('{"dt":%d,"clouds":{"all":%d}}' % (dt, cloud_cover(lat, lon, dt)) for dt in range(first, first + 40 * 10800, 10800))
            return self.reply(('{"cod":"200","cnt":40,"list":[%s]}' % steps).encode(), "application/json")
        if url.path == "/3dtiles/tileset.json":
            return self.reply(tileset("%d_%d.glb"), "application/json")
        if parts[0] == "3dtiles" and len(parts) == 2 and parts[1].endswith(".glb"):
            i, j = map(int, parts[1].split(".")[0].split("_"))
            return self.reply(tile_glb(i, j), "model/gltf-binary")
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
