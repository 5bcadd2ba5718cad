#!/usr/bin/env python3
# Stand-in for the card-payment cloud service and its card terminal, which can't be had here.
# A small HTTP server on 127.0.0.1. POST .../POS/Transaction (form fields as DeviceClass sends
# them, AmountTotal in cents) starts a transaction and answers its PollingUrl; the first GET of
# that URL answers PENDING, every later one COMPLETED with the transaction's result. A purchase
# is charged --fee percent on top as its surcharge; a refund has none. --decline declines all.
import argparse
import itertools
import json
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs

parser = argparse.ArgumentParser()
parser.add_argument("--port", type=int, default=8765)
parser.add_argument("--fee", type=float, default=1.5, help="card fee in percent of a purchase")
parser.add_argument("--decline", action="store_true", help="decline every transaction")
opts = parser.parse_args()
transactions = {}
ids = itertools.count(1)


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def answer(self, code, body):
        data = json.dumps(body).encode()
        self.send_response(code)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_POST(self):
        length = int(self.headers.get("Content-Length", 0))
        form = {k: v[0] for k, v in parse_qs(self.rfile.read(length).decode()).items()}
        if not self.path.endswith("/POS/Transaction"):
            return self.answer(404, {"error": "unknown path"})
        if not form.get("POSRegisterID") or not form.get("AmountTotal", "").isdigit():
            return self.answer(400, {"error": "POSRegisterID and AmountTotal (cents) are required"})
        amount = int(form["AmountTotal"])
        kind = form.get("TransactionType", "")
        surcharge = round(amount * opts.fee / 100) if kind == "Card.Purchase" else 0
        number = str(next(ids))
        transactions[number] = {"polls": 0, "data": {
            "TransactionType": kind,
            "TransactionResult": "DECLINED" if opts.decline else "OK-ACCEPTED",
            "AmountTotal": amount + surcharge,
            "AmountSurcharge": surcharge}}
        print("transaction", number, json.dumps(form), file=sys.stderr, flush=True)
        self.answer(200, {"data": {"PollingUrl": f"http://127.0.0.1:{opts.port}/POS/Poll/{number}"}})

    def do_GET(self):
        transaction = transactions.get(self.path.rsplit("/", 1)[-1]) if self.path.startswith("/POS/Poll/") else None
        if transaction is None:
            return self.answer(404, {"error": "unknown transaction"})
        transaction["polls"] += 1
        if transaction["polls"] == 1:
            return self.answer(200, {"transactionStatus": "PENDING"})
        self.answer(200, {"transactionStatus": "COMPLETED", "data": transaction["data"]})


ThreadingHTTPServer(("127.0.0.1", opts.port), Handler).serve_forever()
