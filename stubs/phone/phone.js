// Stand-in for the Android phone app (a device, not rebuilt). It announces itself with the UDP DeviceDiscovery
// datagram, serves channel.do (answers with StartCast) and mirror.do (sends JPEG frames, or H264 units framed as
// WebMiraData in src/WebConnect.cs reads them, and answers heart beats) on 127.0.0.1, as WebConnect.cs expects.
// CLI:  node phone.js --jpeg a.jpg [b.jpg ...] | --h264 file.h264  [--interval 200] [--version 200] [--id-code 1]
//       [--discovery-port N (default 4486 and 34486)] [--channel-port 0] [--mirror-port 0] [--segment-size 16384]
//       [--close-after N] [--malformed] [--manual]     stdin lines: "startcast", "close".  One line per event on stdout.
'use strict';
const dgram = require('dgram');
const fs = require('fs');
const events = require('events');
const { WebSocketServer } = require('ws');

const HOST = '127.0.0.1';
const NAL_NAMES = { 1: 'slice', 5: 'idr', 6: 'sei', 7: 'sps', 8: 'pps', 9: 'aud' };

// Width x height from a JPEG's SOFn marker.
function jpegSize(buf) {
    let i = 2;
    while (i + 9 < buf.length && buf[i] === 0xff) {
        const m = buf[i + 1];
        if (m === 0xff) { i++; continue; }
        if (m >= 0xc0 && m <= 0xcf && m !== 0xc4 && m !== 0xc8 && m !== 0xcc) {
            return { width: buf.readUInt16BE(i + 7), height: buf.readUInt16BE(i + 5) };
        }
        i += 2 + buf.readUInt16BE(i + 2);
    }
    return { width: 0, height: 0 };
}

// Splits an Annex-B stream into NAL units, each returned with a 4-byte start code 00 00 00 01.
function splitAnnexB(buf) {
    const starts = [];
    for (let i = 0; i + 2 < buf.length; i++) {
        if (buf[i] === 0 && buf[i + 1] === 0 && buf[i + 2] === 1) {
            starts.push(i + 3);
            i += 2;
        }
    }
    return starts.map((s, k) => {
        let end = k + 1 < starts.length ? starts[k + 1] - 3 : buf.length;
        while (end > s && buf[end - 1] === 0) end--;   // zero byte of the next 4-byte start code / trailing zeros
        return Buffer.concat([Buffer.from([0, 0, 0, 1]), buf.subarray(s, end)]);
    }).filter(u => u.length > 4);
}

// Messages for one unit as WebMiraData.dataSocket_DataReceived reads them: a unit that fits is sent whole (its own
// start code 00 00 00 01 is the header); a larger one goes in segments headed 00 00 00 00, the last headed
// 00 00 00 02, and WebMiraData joins the segments without their headers (giving the unit with its start code).
function frameUnit(unit, segmentSize) {
    if (unit.length <= segmentSize) return [unit];
    const out = [];
    for (let off = 0; off < unit.length; off += segmentSize) {
        const last = off + segmentSize >= unit.length;
        out.push(Buffer.concat([Buffer.from([0, 0, 0, last ? 2 : 0]), unit.subarray(off, off + segmentSize)]));
    }
    return out;
}

function startPhone(options) {
    const o = Object.assign({ jpeg: [], interval: 200, idCode: 1, discoveryPort: 0, channelPort: 0, mirrorPort: 0,
        segmentSize: 16384, closeAfter: 0, malformed: false, manual: false }, options);
    o.version = Number(o.version || (o.h264 ? 211 : 200));
    const phone = new events.EventEmitter();
    const say = o.print;
    const frames = o.h264 ? splitAnnexB(fs.readFileSync(o.h264)).map(u => ({ data: u, h264: true }))
        : [].concat(o.jpeg).map(f => { const data = fs.readFileSync(f); return Object.assign({ data }, jpegSize(data)); });
    if (frames.length === 0) throw new Error('no frames: give --jpeg files or --h264 file');
    const udp = dgram.createSocket('udp4');
    const channelServer = new WebSocketServer({ host: HOST, port: Number(o.channelPort), path: '/channel.do' });
    const mirrorServer = new WebSocketServer({ host: HOST, port: Number(o.mirrorPort), path: '/mirror.do' });
    let channel = null, discoveryTimer = null, sent = 0, closing = null;
    const timers = new Set();

    function discover() {
        const ports = o.discoveryPort ? [Number(o.discoveryPort)] : [4486, 34486];
        const port = String(channelServer.address().port);
        const good = JSON.stringify({ Key: 'DeviceDiscovery', IP: HOST, PORT: port });
        // Each malformed datagram names the real channel port: one accepted by mistake shows as "channel connected".
        const bad = [good.slice(0, -1), JSON.stringify({ Key: 'DeviceDiscoveryX', IP: HOST, PORT: port }),
            JSON.stringify({ Key: 'DeviceDiscovery', IP: 'not-an-ip', PORT: port }),
            JSON.stringify({ Key: 'DeviceDiscovery', IP: HOST, PORT: 'p' + port }), 'DeviceDiscovery'];
        let n = 0;
        const send = () => {
            const msg = o.malformed ? bad[n++ % bad.length] : good;
            ports.forEach(p => udp.send(msg, p, HOST));
        };
        say((o.malformed ? 'malformed discovery to ' : 'discovery to ') + ports.join(','));
        send();
        discoveryTimer = setInterval(send, 1000);
    }

    function startCast() {
        if (!channel) return false;
        const port = String(mirrorServer.address().port);
        channel.send(JSON.stringify({ Action: 'StartCast', IP: HOST, Port: port, VersionCode: String(o.version),
            IDCode: Number(o.idCode) }));
        say(`startcast sent ${port} version ${o.version}`);
        return true;
    }

    channelServer.on('connection', (ws, req) => {
        clearInterval(discoveryTimer);
        channel = ws;
        const q = req.url.indexOf('?Key=');
        let key = q < 0 ? '' : req.url.slice(q + 5);
        try { key = decodeURIComponent(key); } catch (e) { /* keep it raw */ }
        say('channel connected ' + key);
        let first = true;
        ws.on('message', (data) => {
            const text = data.toString();
            let msg = {};
            try { msg = JSON.parse(text) || {}; } catch (e) { /* not json */ }
            if (msg.Action === 'NotifyCastServer') {
                say('notify castserver ' + msg.CastServerStarted);
            } else {
                say('channel message ' + text);
            }
            if (first && !o.manual) startCast();
            first = false;
        });
        ws.on('close', () => {
            if (channel === ws) channel = null;
            say('channel closed');
            if (!closing) discover();
        });
    });

    mirrorServer.on('connection', (ws) => {
        say('mirror connected');
        let k = 0;
        const sendNext = () => {
            if (ws.readyState !== ws.OPEN || closing) return;
            const f = frames[k++ % frames.length];
            sent++;
            if (f.h264) {
                const parts = frameUnit(f.data, Number(o.segmentSize));
                parts.forEach(p => ws.send(p));
                const type = f.data[4] & 0x1f;
                say(`unit ${sent} ${NAL_NAMES[type] || 'nal' + type} ${f.data.length} bytes ${parts.length} segments`);
            } else {
                ws.send(f.data);
                say(`frame ${sent} ${f.width}x${f.height}`);
            }
            if (o.closeAfter > 0 && sent >= o.closeAfter) phone.close();
        };
        const timer = setInterval(sendNext, Number(o.interval));
        timers.add(timer);
        setImmediate(sendNext);
        ws.on('message', (data) => {
            const text = data.toString();
            // Requests come as text; WebMiraData reads answers only from binary messages (under 50 bytes).
            let m = /^cmd-HeartBeat-Req:(\d+)/.exec(text);
            if (m) {
                ws.send(Buffer.from('cmd-HeartBeat-Resp:' + m[1]));
                say('heartbeat ' + m[1]);
                return;
            }
            m = /^cmd-Resolution-Req:(\d+)/.exec(text);
            if (m) {
                ws.send(Buffer.from('cmd-Resolution-Resp:' + m[1]));
                say('resolution request ' + m[1]);
                return;
            }
            say('mirror message ' + text);
        });
        ws.on('close', () => {
            clearInterval(timer);
            timers.delete(timer);
            say('mirror closed');
        });
    });

    phone.startCast = startCast;
    // Closes both sockets as a phone that stops casting would; resolves when everything is shut.
    phone.close = () => {
        if (closing) return closing;
        clearInterval(discoveryTimer);
        timers.forEach(t => clearInterval(t));
        const servers = [channelServer, mirrorServer];
        const shut = [];
        servers.forEach(s => s.clients.forEach(ws => shut.push(new Promise(r => {
            ws.once('close', r);
            ws.close(1000);
            setTimeout(() => ws.terminate(), 1000).unref();
        }))));
        closing = Promise.all(shut.concat(servers.map(s => new Promise(r => s.close(() => r())))))
            .then(() => new Promise(r => udp.close(() => r())))
            .then(() => { say('closed'); phone.emit('closed'); });
        return closing;
    };
    Promise.all([channelServer, mirrorServer].map(s => events.once(s, 'listening'))).then(() => {
        phone.channelPort = channelServer.address().port;
        phone.mirrorPort = mirrorServer.address().port;
        say(`ready channel ${phone.channelPort} mirror ${phone.mirrorPort}`);
        discover();
    });
    return phone;
}

function parseArgs(argv) {
    const o = { jpeg: [] };
    let key = null;
    for (const a of argv) {
        if (a.startsWith('--')) {
            key = a.slice(2).replace(/-(.)/g, (_, c) => c.toUpperCase());
            if (key === 'malformed' || key === 'manual') { o[key] = true; key = null; }
        } else if (key === 'jpeg') {
            o.jpeg.push(a);
        } else if (key) {
            o[key] = a;
            key = null;
        }
    }
    return o;
}

if (require.main === module) {
    const phone = startPhone(Object.assign(parseArgs(process.argv.slice(2)), { print: (l) => console.log(l) }));
    phone.on('closed', () => process.exit(0));
    require('readline').createInterface({ input: process.stdin }).on('line', (line) => {
        if (line.trim() === 'startcast' && !phone.startCast()) console.log('no channel');
        if (line.trim() === 'close') phone.close();
    });
    process.on('SIGTERM', () => phone.close());
    process.on('SIGINT', () => phone.close());
}
