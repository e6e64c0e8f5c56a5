#!/usr/bin/env python3
"""Local stand-in for the outside web services WeatherInfo talks to, for tests without a network.

It answers, reached as an HTTP proxy (mono's WebClient/WebRequest honour `http_proxy`):
  * World Weather Online's old v1 XML feed through the program's proxy URL
    http://weatherproxy.example/wip/WeatherProxyL.pl?q=LAT,LON&format=xml&num_of_days=N&key=K
  * OpenWeatherMap 2.5 current weather and 5-day/3-hour forecast JSON
    http://api.openweathermap.org/data/2.5/weather?lat=..&lon=..&units=metric|imperial&appid=K
    http://api.openweathermap.org/data/2.5/forecast?lat=..&lon=..&units=..&appid=K[&cnt=N]
  * the weather icons of both (any path ending in .png: a blank transparent PNG)
  * the IP-geolocation JSON lookup http://ip-api.com/json[/IP]
Every value is computed from the request (coordinates, units, days, today's UTC date and hour),
deterministically: the same request on the same day and hour gives the same answer.

Start:  python3 stubs/webservices.py [--port 8089] [--location "Romania,Timisoara,45.75,21.23"] [--verbose]
        (--port 0 picks a free port; the port is always printed as the first line on stdout)
Use:    http_proxy=http://127.0.0.1:8089 mono WeatherInfo.exe
        curl -s -x http://127.0.0.1:8089 'http://api.openweathermap.org/data/2.5/weather?lat=45.75&lon=21.23&units=metric&appid=x'
"""
import argparse, hashlib, ipaddress, json, math, struct, sys, zlib
from datetime import datetime, timedelta, timezone
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs

COUNTRY_CODES = {"romania": "RO", "germany": "DE", "france": "FR", "italy": "IT", "spain": "ES", "hungary": "HU",
                 "austria": "AT", "moldova": "MD", "united kingdom": "GB", "united states": "US", "canada": "CA"}

# Conditions: WWO code, WWO text, WWO icon, OWM id, main, description, icon, precip mm/h, clouds %, humidity %, visibility m
COND = {c[0]: c for c in [
    (113, "Sunny", "wsymbol_0001_sunny", 800, "Clear", "clear sky", "01", 0, (0, 10), (40, 65), 10000),
    (116, "Partly Cloudy", "wsymbol_0002_sunny_intervals", 801, "Clouds", "few clouds", "02", 0, (20, 45), (50, 70), 10000),
    (119, "Cloudy", "wsymbol_0003_white_cloud", 803, "Clouds", "broken clouds", "04", 0, (60, 85), (55, 80), 10000),
    (122, "Overcast", "wsymbol_0004_black_low_cloud", 804, "Clouds", "overcast clouds", "04", 0, (90, 100), (60, 85), 9000),
    (143, "Mist", "wsymbol_0006_mist", 701, "Mist", "mist", "50", 0, (50, 90), (88, 98), 2000),
    (176, "Patchy rain nearby", "wsymbol_0009_light_rain_showers", 500, "Rain", "light rain", "10", 0.3, (50, 80), (70, 90), 8000),
    (200, "Thundery outbreaks in nearby", "wsymbol_0016_thundery_showers", 200, "Thunderstorm", "thunderstorm with light rain", "11", 2.0, (70, 95), (75, 95), 6000),
    (266, "Light drizzle", "wsymbol_0017_cloudy_with_light_rain", 300, "Drizzle", "light intensity drizzle", "09", 0.2, (85, 100), (85, 97), 5000),
    (296, "Light rain", "wsymbol_0017_cloudy_with_light_rain", 500, "Rain", "light rain", "10", 0.8, (80, 100), (80, 95), 7000),
    (302, "Moderate rain", "wsymbol_0018_cloudy_with_heavy_rain", 501, "Rain", "moderate rain", "10", 2.5, (90, 100), (85, 98), 5000),
    (326, "Light snow", "wsymbol_0011_light_snow_showers", 600, "Snow", "light snow", "13", 0.5, (80, 100), (80, 95), 4000),
    (332, "Moderate snow", "wsymbol_0012_heavy_snow_showers", 601, "Snow", "snow", "13", 1.5, (90, 100), (85, 98), 2000),
]}
DRAW = [113, 113, 116, 116, 119, 122, 143, 176, 200, 266, 296, 302]  # weighted draw, no snow codes
TO_SNOW = {176: 326, 266: 326, 296: 326, 302: 332, 200: 332}
POINTS16 = "N NNE NE ENE E ESE SE SSE S SSW SW WSW W WNW NW NNW".split()
WWO_ERROR = "<data><error><msg>Unable to find any matching weather location to the query submitted!</msg></error></data>"


def rnd(*key):
    """Deterministic pseudo-random number in [0, 1) from the key."""
    return int.from_bytes(hashlib.sha1(repr(key).encode()).digest()[:6], "big") / 2.0 ** 48


def span(r, lo, hi, nd=0):
    return round(lo + r * (hi - lo), nd) if nd else int(lo + r * (hi - lo) + 0.5)


def iround(x):
    return int(math.floor(x + 0.5))


def cell(lat, lon):
    return round(lat, 1), round(lon, 1)


def temperature(lat, lon, t):
    """Celsius at UTC time t: latitude sets the mean and the seasonal swing, the sun's hour the daily cycle."""
    doy, season = t.timetuple().tm_yday, (1 if lat >= 0 else -1)
    mean = 30 - 0.4 * abs(lat) - 0.25 * abs(lat) * season * math.cos(2 * math.pi * (doy - 15) / 365.25)
    solar_hour = (t.hour + t.minute / 60 + lon / 15) % 24
    daily = 4 * math.cos(2 * math.pi * (solar_hour - 14) / 24)
    return mean + daily + 6 * (rnd("t", cell(lat, lon), t.date().isoformat()) - 0.5)


def condition(lat, lon, day, slot, temp_high_c):
    """WWO code for a place, date and slot (None for the whole day); snow only below 1 C, even once rounded."""
    code = DRAW[int(rnd("w", cell(lat, lon), day.isoformat(), slot) * len(DRAW))]
    return TO_SNOW.get(code, code) if temp_high_c < 0.5 else code


def sun_times(lat, lon, day):
    """Rough sunrise and sunset (UTC datetimes) from a simple day-length formula."""
    doy = day.timetuple().tm_yday
    decl = math.radians(-23.44 * math.cos(2 * math.pi * (doy + 10) / 365))
    phi, h0 = math.radians(lat), math.radians(-0.83)  # sun's upper edge, with refraction
    cos_w = max(-1.0, min(1.0, (math.sin(h0) - math.sin(phi) * math.sin(decl)) / (math.cos(phi) * math.cos(decl))))
    half = math.degrees(math.acos(cos_w)) / 15  # hours from solar noon
    noon = datetime(day.year, day.month, day.day, tzinfo=timezone.utc) + timedelta(hours=12 - lon / 15)
    return noon - timedelta(hours=half), noon + timedelta(hours=half)


def weather_at(lat, lon, t, slot):
    """All values of one observation at UTC time t, metric."""
    temp = temperature(lat, lon, t)
    c = COND[condition(lat, lon, t.date(), slot, temp + 0.8)]  # + 0.8: the OWM temp_max
    key = (cell(lat, lon), t.isoformat())
    rise, sset = sun_times(lat, lon, t.date())
    return dict(temp=temp, cond=c, day=rise <= t < sset, clouds=span(rnd("c", key), *c[8]),
                humidity=span(rnd("h", key), *c[9]), wind=span(rnd("s", key), 0.5, 8.0, 2),
                deg=span(rnd("d", key), 0, 359), pressure=span(rnd("p", key), 1000, 1012 if c[7] else 1030),
                precip=round(c[7] * (0.5 + rnd("r", key)), 2), visibility=c[10])


def compass(deg):
    return POINTS16[int((deg % 360) / 22.5 + 0.5) % 16]


def num(s, lo, hi):
    try:
        v = float(s)
    except (TypeError, ValueError):
        return None
    return v if lo <= v <= hi and math.isfinite(v) else None


def now_utc():
    return datetime.now(timezone.utc).replace(microsecond=0)


# ---------------------------------------------------------------- World Weather Online (XML)
def wwo(q, host):
    try:
        lat, lon = (num(x, -90, 90) if i == 0 else num(x, -180, 180) for i, x in enumerate(q["q"][0].split(",", 1)))
        days = int(q.get("num_of_days", ["5"])[0])
    except (KeyError, ValueError):
        return WWO_ERROR
    if lat is None or lon is None or not 1 <= days <= 14:
        return WWO_ERROR
    t = now_utc()
    t = t.replace(minute=t.minute - t.minute % 15, second=0)
    w = weather_at(lat, lon, t, t.hour // 6)
    c, kmph = w["cond"], iround(w["wind"] * 3.6)
    icon = lambda cc, day: "http://%s/images/%s.png" % (host, cc[2] if day or cc[0] != 113 else "wsymbol_0008_clear_sky_night")
    tc = iround(w["temp"])
    out = ["<data><request><type>LatLon</type><query>Lat %.2f and Lon %.2f</query></request>" % (lat, lon),
           "<current_condition><observation_time>%s</observation_time><temp_C>%d</temp_C><temp_F>%d</temp_F>"
           "<weatherCode>%d</weatherCode><weatherIconUrl><![CDATA[%s]]></weatherIconUrl><weatherDesc><![CDATA[%s]]></weatherDesc>"
           "<windspeedMiles>%d</windspeedMiles><windspeedKmph>%d</windspeedKmph><winddirDegree>%d</winddirDegree>"
           "<winddir16Point>%s</winddir16Point><precipMM>%.1f</precipMM><humidity>%d</humidity><visibility>%d</visibility>"
           "<pressure>%d</pressure><cloudcover>%d</cloudcover></current_condition>"
           % (t.strftime("%I:%M %p"), tc, iround(tc * 1.8 + 32), c[0], icon(c, w["day"]),
              c[1] if w["day"] or c[0] != 113 else "Clear", iround(kmph / 1.609344), kmph, w["deg"], compass(w["deg"]),
              w["precip"], w["humidity"], w["visibility"] // 1000, w["pressure"], w["clouds"])]
    for i in range(days):
        d = (t + timedelta(days=i)).date()
        temps = [temperature(lat, lon, datetime(d.year, d.month, d.day, h, tzinfo=timezone.utc)) for h in range(24)]
        lo, hi = iround(min(temps)), iround(max(temps))
        c = COND[condition(lat, lon, d, None, max(temps))]
        r = rnd("day", cell(lat, lon), d.isoformat())
        kmph, deg = span(r, 4, 30), span(rnd("dd", cell(lat, lon), d.isoformat()), 0, 359)
        out.append("<weather><date>%s</date><tempMaxC>%d</tempMaxC><tempMaxF>%d</tempMaxF><tempMinC>%d</tempMinC>"
                   "<tempMinF>%d</tempMinF><windspeedMiles>%d</windspeedMiles><windspeedKmph>%d</windspeedKmph>"
                   "<winddirection>%s</winddirection><winddir16Point>%s</winddir16Point><winddirDegree>%d</winddirDegree>"
                   "<weatherCode>%d</weatherCode><weatherIconUrl><![CDATA[%s]]></weatherIconUrl>"
                   "<weatherDesc><![CDATA[%s]]></weatherDesc><precipMM>%.1f</precipMM></weather>"
                   % (d.isoformat(), hi, iround(hi * 1.8 + 32), lo, iround(lo * 1.8 + 32), iround(kmph / 1.609344), kmph,
                      compass(deg), compass(deg), deg, c[0], icon(c, True), c[1], c[7] * (4 + 8 * r)))
    return "".join(out) + "</data>"


# ---------------------------------------------------------------- OpenWeatherMap 2.5 (JSON)
def owm_units(units):
    temp = {"metric": lambda c: c, "imperial": lambda c: c * 1.8 + 32}.get(units, lambda c: c + 273.15)
    return temp, (1 / 0.44704 if units == "imperial" else 1.0)


def owm_main(w, units):
    temp, _ = owm_units(units)
    t, fl = w["temp"], w["temp"] - (0.3 * w["wind"] if w["temp"] < 10 else (0.04 * (w["humidity"] - 50)))
    return {"temp": round(temp(t), 2), "feels_like": round(temp(fl), 2), "temp_min": round(temp(t - 0.8), 2),
            "temp_max": round(temp(t + 0.8), 2), "pressure": w["pressure"], "humidity": w["humidity"]}


def owm_common(w, units):
    c, (_, wind) = w["cond"], owm_units(units)
    d = {"weather": [{"id": c[3], "main": c[4], "description": c[5], "icon": c[6] + ("d" if w["day"] else "n")}],
         "clouds": {"all": w["clouds"]}, "wind": {"speed": round(w["wind"] * wind, 2), "deg": w["deg"]},
         "visibility": w["visibility"]}
    return d, ("snow" if c[4] == "Snow" else "rain") if c[7] else None


def city(lat, lon, loc):
    near = abs(lat - loc["lat"]) <= 0.5 and abs(lon - loc["lon"]) <= 0.5
    return (span(rnd("id", cell(lat, lon)), 600000, 3500000), loc["city"] if near else "",
            loc["countryCode"] if near else "")


def owm(kind, q, loc):
    if not q.get("appid", [""])[0]:
        return 401, {"cod": 401, "message": "Invalid API key. Please see https://openweathermap.org/faq#error401 for more info."}
    if "lat" not in q or "lon" not in q:
        return 400, {"cod": "400", "message": "Nothing to geocode"}
    lat, lon = num(q["lat"][0], -90, 90), num(q["lon"][0], -180, 180)
    if lat is None or lon is None:
        return 400, {"cod": "400", "message": "wrong latitude" if lat is None else "wrong longitude"}
    units, t = q.get("units", ["standard"])[0], now_utc()
    cid, name, country = city(lat, lon, loc)
    rise, sset = (int(x.timestamp()) for x in sun_times(lat, lon, t.date()))
    coord = {"lon": round(lon, 4), "lat": round(lat, 4)}
    if kind == "weather":
        t = t.replace(minute=t.minute - t.minute % 15, second=0)
        w = weather_at(lat, lon, t, t.hour // 6)
        common, wet = owm_common(w, units)
        d = {"coord": coord, "weather": common.pop("weather"), "base": "stations", "main": owm_main(w, units)}
        d.update(common)
        if wet:
            d[wet] = {"1h": w["precip"]}
        d.update({"dt": int(t.timestamp()), "sys": {"country": country, "sunrise": rise, "sunset": sset},
                  "timezone": 0, "id": cid, "name": name, "cod": 200})
        return 200, d
    try:
        cnt = max(1, min(40, int(q.get("cnt", ["40"])[0])))
    except ValueError:
        cnt = 40
    start = t.replace(minute=0, second=0) + timedelta(hours=3 - t.hour % 3)
    items = []
    for i in range(cnt):
        et = start + timedelta(hours=3 * i)
        w = weather_at(lat, lon, et, et.hour // 6)
        common, wet = owm_common(w, units)
        e = {"dt": int(et.timestamp()), "main": owm_main(w, units), "weather": common.pop("weather")}
        e.update(common)
        e["pop"] = round(0.4 + 0.6 * rnd("pop", cell(lat, lon), et.isoformat()), 2) if wet else 0
        if wet:
            e[wet] = {"3h": round(3 * w["precip"], 2)}
        e.update({"sys": {"pod": "d" if w["day"] else "n"}, "dt_txt": et.strftime("%Y-%m-%d %H:%M:%S")})
        items.append(e)
    return 200, {"cod": "200", "message": 0, "cnt": cnt, "list": items,
                 "city": {"id": cid, "name": name, "coord": coord, "country": country, "population": 0,
                          "timezone": 0, "sunrise": rise, "sunset": sset}}


# ---------------------------------------------------------------- ip-api.com and icons
def ip_lookup(path, client_ip, loc):
    x = path[len("/json/"):] if path.startswith("/json/") else ""
    if x:
        try:
            ipaddress.ip_address(x)
        except ValueError:
            return {"status": "fail", "message": "invalid query", "query": x}
    return {"status": "success", "country": loc["country"], "countryCode": loc["countryCode"], "region": "",
            "regionName": "", "city": loc["city"], "zip": "", "lat": loc["lat"], "lon": loc["lon"], "timezone": "",
            "isp": "local stand-in", "org": "", "as": "", "query": x or client_ip}


def blank_png(size, _cache={}):
    if size not in _cache:
        chunk = lambda tag, data: struct.pack(">I", len(data)) + tag + data + struct.pack(">I", zlib.crc32(tag + data))
        raw = b"".join(b"\0" + b"\0" * 4 * size for _ in range(size))  # filter byte + transparent RGBA pixels
        _cache[size] = (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", size, size, 8, 6, 0, 0, 0))
                        + chunk(b"IDAT", zlib.compress(raw, 9)) + chunk(b"IEND", b""))
    return _cache[size]


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"
    server_version = "webservices-stub/1.0"

    def do_GET(self):
        u = urlsplit(self.path)
        host = (u.hostname or self.headers.get("Host", "").rsplit(":", 1)[0]).lower()
        path, q, loc = u.path or "/", parse_qs(u.query), self.server.location
        local = host in ("127.0.0.1", "localhost", "")  # plain path to the stub itself: match on path alone
        if path.lower().endswith(".png"):
            return self.send(200, blank_png(50 if "openweathermap" in host or "/img/w/" in path else 64), "image/png")
        if path == "/wip/WeatherProxyL.pl" and (local or host == "weatherproxy.example"):
            return self.send(200, wwo(q, host or "weatherproxy.example").encode(), "text/xml; charset=utf-8")
        if path in ("/data/2.5/weather", "/data/2.5/forecast") and (local or host == "api.openweathermap.org"):
            code, d = owm(path.rsplit("/", 1)[1], q, loc)
            return self.send(code, json.dumps(d).encode(), "application/json; charset=utf-8")
        if (path == "/json" or path.startswith("/json/")) and (local or host == "ip-api.com"):
            return self.send(200, json.dumps(ip_lookup(path, self.client_address[0], loc)).encode(),
                             "application/json; charset=utf-8")
        self.send(404, b"Not found", "text/plain")

    def send(self, code, body, ctype):
        self.send_response(code)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, fmt, *args):
        if self.server.verbose:
            sys.stderr.write("%s %s\n" % (self.log_date_time_string(), fmt % args))


def parse_location(s):
    parts = [p.strip() for p in s.split(",")]
    if len(parts) not in (4, 5):
        raise argparse.ArgumentTypeError("expected Country,City,lat,lon[,CC]")
    code = parts[4] if len(parts) == 5 else COUNTRY_CODES.get(parts[0].lower(), parts[0][:2].upper())
    return {"country": parts[0], "city": parts[1], "lat": float(parts[2]), "lon": float(parts[3]), "countryCode": code}


def main():
    ap = argparse.ArgumentParser(description=__doc__.split("\n")[0])
    ap.add_argument("--port", type=int, default=8089, help="port on 127.0.0.1 (0: any free port); default 8089")
    ap.add_argument("--location", type=parse_location, default=parse_location("Romania,Timisoara,45.75,21.23"),
                    help='where the IP lookup puts us: "Country,City,lat,lon[,CC]" (default Romania,Timisoara,45.75,21.23)')
    ap.add_argument("--verbose", action="store_true", help="log every request on stderr")
    args = ap.parse_args()
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    server.daemon_threads, server.location, server.verbose = True, args.location, args.verbose
    print(server.server_address[1], flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass
    finally:
        server.server_close()


if __name__ == "__main__":
    main()
