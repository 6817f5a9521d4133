#!/usr/bin/env python3
"""Stand-in for the auction site's SOAP category service, which no longer exists.

It answers getCategory from categories.tsv beside this file: the asked category's own fields, then
one item per sub-category with the same fields. An id that the file lacks gets a SOAP-ENV:Fault.
It listens on 127.0.0.1 as an HTTP proxy, so the program reaches it unchanged through
http_proxy=http://127.0.0.1:PORT; a request for any other URL gets 404.

Usage: python3 soap_category_stub.py PORT   (0 picks a free port; the port is printed on start)
"""
import os
import re
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xml.sax.saxutils import escape

SERVICE_URL = "http://soap.auctions.yahoo.co.jp/AuctionSOAP/V1"
ENVELOPE = ('<?xml version="1.0" encoding="UTF-8"?>\n'
            '<SOAP-ENV:Envelope xmlns:SOAP-ENV="http://schemas.xmlsoap.org/soap/envelope/">'
            '<SOAP-ENV:Body>%s</SOAP-ENV:Body></SOAP-ENV:Envelope>\n')


def load_categories(path):
    categories = {}
    with open(path, encoding="utf-8") as f:
        for line in f:
            if line.startswith("#") or not line.strip():
                continue
            cid, parent, name, own = line.rstrip("\n").split("\t")
            categories[int(cid)] = {"parent": int(parent) if parent else None, "name": name,
                                    "own": int(own), "children": []}
    for cid, category in categories.items():
        if category["parent"] is not None:
            categories[category["parent"]]["children"].append(cid)
    return categories


class CategoryTree:
    def __init__(self, categories):
        self.categories = categories

    def path(self, cid):
        category = self.categories[cid]
        if category["parent"] is None:
            return category["name"]
        return self.path(category["parent"]) + " > " + category["name"]

    def auctions(self, cid):
        category = self.categories[cid]
        return category["own"] + sum(self.auctions(child) for child in category["children"])

    def fields(self, cid):
        category = self.categories[cid]
        parent = category["parent"]
        values = [("categoryID", cid),
                  ("categoryName", category["name"]),
                  ("categoryPath", self.path(cid)),
                  ("parentCategoryPath", "" if parent is None else self.path(parent)),
                  ("numOfAuctions", self.auctions(cid)),
                  ("isLeaf", "false" if category["children"] else "true"),
                  ("childCategoryNum", len(category["children"]))]
        return "".join("<%s>%s</%s>" % (k, escape(str(v)), k) for k, v in values)

    def answer(self, cid):
        if cid not in self.categories:
            return ENVELOPE % ("<SOAP-ENV:Fault><faultcode>SOAP-ENV:Client</faultcode>"
                               "<faultstring>no category %s</faultstring></SOAP-ENV:Fault>" % cid)
        items = "".join("<item>%s</item>" % self.fields(child)
                        for child in self.categories[cid]["children"])
        return ENVELOPE % ("<getCategoryResponse>%s<childCategory>%s</childCategory>"
                           "</getCategoryResponse>" % (self.fields(cid), items))


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"
    tree = None

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", "0"))).decode("utf-8", "replace")
        match = re.search(r"<categoryID[^>]*>\s*(-?\d+)\s*</categoryID>", body)
        if self.path != SERVICE_URL or match is None:
            self.send_error(404)
            return
        data = self.tree.answer(int(match.group(1))).encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "text/xml; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        self.send_error(404)

    def log_message(self, format, *args):
        sys.stderr.write("stub: %s\n" % (format % args))


def main():
    Handler.tree = CategoryTree(load_categories(
        os.path.join(os.path.dirname(os.path.abspath(__file__)), "categories.tsv")))
    server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 0), Handler)
    print("listening on 127.0.0.1:%d" % server.server_address[1], flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
