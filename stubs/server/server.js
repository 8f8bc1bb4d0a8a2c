// Stand-in for the game's server (socket.io + HTTP on one port) for local runs and tests; not the real server.
// State lives in memory; data.json holds the game's own small data.
'use strict';
const http = require('http');
const crypto = require('crypto');
const zlib = require('zlib');
const fs = require('fs');
const path = require('path');
const { Server } = require('socket.io');

const env = process.env;
function setting(name, def) {
  const v = parseInt(env[name], 10);
  return Number.isFinite(v) && v >= 0 ? v : def;
}
const PORT = setting('PORT', 3002);
const MATCH_WAIT_MS = setting('MATCH_WAIT_MS', 5000);
const VS_TIME_MS = setting('VS_TIME_MS', 21000);
const PICK_TIME_MS = setting('PICK_TIME_MS', 5000);
const ROUND_GAP_MS = setting('ROUND_GAP_MS', 1000);
const ROUNDS = setting('ROUNDS', 5);
const RECONNECT_MS = setting('RECONNECT_MS', 10000);
const REWARD_AMOUNT = setting('REWARD_AMOUNT', 100);
const REFERRAL_BONUS = setting('REFERRAL_BONUS', 200);
const MIN_TEAM = 11;
const AUTH = 'Basic ' + Buffer.from('username:password').toString('base64');

const data = JSON.parse(fs.readFileSync(path.join(__dirname, 'data.json'), 'utf8'));
if (env.UPDATE_INFO) data.updateInfo = JSON.parse(env.UPDATE_INFO);
const defaultsByPrefix = new Map(data.defaultPlayers.map(d => [d.playerCode, d]));
const defaultsById = new Map(data.defaultPlayers.map(d => [d._id, d]));
const staffByPrefix = new Map(data.staffCards.map(s => [s.code, s]));

// ---- state ----
const players = new Map();   // _id -> { profile, deviceId, socket, host, match, rewardDay, tokens }
const bySocket = new Map();  // socket.id -> player
const byEmail = new Map();   // lower-case email -> player
const byRefCode = new Map(); // own referral code -> player
const usedCodes = new Set(); // member and staff codes
const usedTokens = new Set();
const pushQueues = new Map(); // fireBaseId -> [data messages]
const waiting = new Map();   // mode index -> { player, timer }
let testCode = 0;

// ---- helpers ----
const clone = o => JSON.parse(JSON.stringify(o));
const hex = n => crypto.randomBytes(n).toString('hex');
const blank = s => typeof s !== 'string' || s.trim() === '';
const str = v => (v === undefined || v === null ? '' : String(v)).trim();
const toInt = v => (typeof v === 'number' || /^-?\d+$/.test(str(v)) ? Number(v) : NaN);
const today = () => new Date().toISOString().slice(0, 10);

function unique(taken, make) {
  let v;
  do v = make(); while (taken.has(v));
  return v;
}
function newCode(prefix) {
  const code = unique(usedCodes, () => prefix + hex(6).toUpperCase());
  usedCodes.add(code);
  return code;
}

// Client payloads are one JSON object, or its text.
function body(arg) {
  if (typeof arg === 'string') {
    try { return body(JSON.parse(arg)); } catch (e) { return {}; }
  }
  return arg && typeof arg === 'object' ? arg : {};
}

// Addresses in data are paths; the client gets them absolute with the host it used.
const absolute = (host, p) => (typeof p === 'string' && p.startsWith('/') ? `http://${host}${p}` : p);
const defaultOf = code => defaultsByPrefix.get(String(code).slice(0, 3));
const staffOf = code => staffByPrefix.get(String(code).slice(0, 3));
const price = d => parseInt(d.mainStaticParams[2], 10) || 0;
const totalScore = code => parseInt(defaultOf(code).mainStaticParams[10], 10) || 0;

function defaultOut(d, host) {
  const o = clone(d);
  o.mainStaticParams[4] = absolute(host, o.mainStaticParams[4]);
  return o;
}

function staffOut(code, host) {
  const s = clone(staffOf(code));
  s.code = code;
  s.staffData.mainStaticParams[1] = absolute(host, s.staffData.mainStaticParams[1]);
  return s;
}

// A TeamMemberM as the sign-in sends it: prefix, the member's own additions, its default player.
function memberOut(code, host) {
  const d = defaultOf(code);
  return {
    _id: code,
    mainStaticParams: [d.playerCode],
    defaultPlayersStats: { staticParams: d.defaultPlayersStats.staticParams.map(() => 0) },
    teamMemberData: defaultOut(d, host),
  };
}

function teamOut(codes, host) {
  return codes.map(code => Object.assign(memberOut(code, host), { playerCode: code }));
}

function send(player, event, payload) {
  if (player && player.socket) player.socket.emit(event, payload);
}

// ---- players ----
function newGuest(deviceId) {
  const profile = clone(data.starterProfile);
  profile._id = unique(players, () => hex(12));
  profile.ownRefrralCode = unique(byRefCode, () => String(100000 + crypto.randomInt(900000)));
  profile.team.members = profile.team.members.map(newCode);
  profile.ownedManagementCards = profile.ownedManagementCards.map(newCode);
  const player = { profile, deviceId, socket: null, host: '', match: null, rewardDay: '', tokens: new Map() };
  players.set(profile._id, player);
  byRefCode.set(profile.ownRefrralCode, player);
  return player;
}

function loginOut(player) {
  const seen = new Set();
  const members = [];
  for (const code of player.profile.team.members) {
    if (seen.has(code.slice(0, 3))) continue;
    seen.add(code.slice(0, 3));
    members.push(memberOut(code, player.host));
  }
  return { results: player.profile, gameModes: data.gameModes, teamMembersData: members, botNews: data.news };
}

function attach(socket, player) {
  const previous = bySocket.get(socket.id);
  if (previous && previous !== player) detach(socket);
  if (player.socket && player.socket !== socket) bySocket.delete(player.socket.id);
  player.socket = socket;
  player.host = hostOf(socket.handshake.headers);
  bySocket.set(socket.id, player);
}

function detach(socket) {
  const player = bySocket.get(socket.id);
  bySocket.delete(socket.id);
  if (!player || player.socket !== socket) return;
  player.socket = null;
  leaveQueue(player);
  leaveMatch(player);
}

// ---- matchmaking ----
function leaveQueue(player) {
  for (const [mode, w] of waiting) {
    if (w.player !== player) continue;
    clearTimeout(w.timer);
    waiting.delete(mode);
  }
}

function canPlay(player, mode) {
  return player.socket && !player.match && player.profile.coin >= mode.coin;
}

function startMatch(ctx, req) {
  const me = ctx.me;
  const index = toInt(req.modeIndex);
  const mode = data.gameModes[index];
  if (!me) return ctx.socket.emit('noMatchTeamFound', {});
  leaveQueue(me);
  if (!mode || !canPlay(me, mode)) return send(me, 'noMatchTeamFound', {});
  const w = waiting.get(index);
  if (w) {
    clearTimeout(w.timer);
    waiting.delete(index);
    if (canPlay(w.player, mode)) return beginMatch(w.player, me, index);
    send(w.player, 'noMatchTeamFound', {});
  }
  const timer = setTimeout(() => {
    waiting.delete(index);
    send(me, 'noMatchTeamFound', {});
  }, MATCH_WAIT_MS);
  waiting.set(index, { player: me, timer });
}

// ---- the match ----
function newGameState(entry) {
  return {
    entry, team1Goals: 0, team2Goals: 0,
    team1Positioning: 0, team1ShotMissed: 0, team1ShotOnTarget: 0,
    team2Positioning: 0, team2ShotMissed: 0, team2ShotOnTarget: 0,
  };
}

// The one who waited is player1 (the host).
function beginMatch(first, second, modeIndex) {
  const entry = data.gameModes[modeIndex].coin;
  const sides = [first, second];
  const m = {
    sides, entry, members: sides.map(p => p.profile.team.members.slice()), state: newGameState(entry),
    offers: [[], []], picks: [0, 0], away: [false, false], forfeit: [null, null],
    paused: false, over: false, timer: null, stop: null, resume: null,
  };
  for (const p of sides) {
    p.profile.coin -= entry;
    p.match = m;
  }
  for (const p of sides) {
    send(p, 'matchTeamData', {
      player1: first.profile, player2: second.profile,
      teamData1: teamOut(m.members[0], p.host), teamData2: teamOut(m.members[1], p.host),
    });
  }
  runMatch(m).catch(e => console.error('match failed', e));
}

// Waits ms, then as long as the match is paused; false once the match is over.
async function step(m, ms) {
  await new Promise(res => { m.stop = res; m.timer = setTimeout(res, ms); });
  while (m.paused && !m.over) await new Promise(res => { m.resume = res; });
  return !m.over;
}

async function runMatch(m) {
  if (!await step(m, VS_TIME_MS)) return;
  for (let round = 0; round < ROUNDS; round++) {
    if (round > 0 && !await step(m, ROUND_GAP_MS)) return;
    if (!await playRound(m)) return;
  }
  const g = m.state;
  finish(m, g.team1Goals > g.team2Goals ? 0 : g.team2Goals > g.team1Goals ? 1 : -1, [0, 1]);
}

function threeIndexes(count) {
  const all = [...Array(count).keys()];
  for (let i = all.length - 1; i > 0; i--) {
    const j = crypto.randomInt(i + 1);
    [all[i], all[j]] = [all[j], all[i]];
  }
  return all.slice(0, 3);
}

async function playRound(m) {
  m.offers = m.members.map(codes => threeIndexes(codes.length));
  m.picks = [0, 0];
  m.sides.forEach((p, i) => send(p, 'selectMatchTM', { tmIndexes: m.offers[i] }));
  if (!await step(m, PICK_TIME_MS)) return false;
  const totals = m.sides.map((p, i) => totalScore(m.members[i][m.offers[i][m.picks[i]]]));
  score(m.state, totals[0], totals[1]);
  m.sides.forEach(p => send(p, 'gameState', m.state));
  return true;
}

function score(g, total1, total2) {
  g.team1Positioning += Math.floor(total1 / 10);
  g.team2Positioning += Math.floor(total2 / 10);
  if (total1 > total2) {
    g.team1Goals++; g.team1ShotOnTarget++; g.team2ShotMissed++;
  } else if (total2 > total1) {
    g.team2Goals++; g.team2ShotOnTarget++; g.team1ShotMissed++;
  } else {
    g.team1ShotMissed++; g.team2ShotMissed++;
  }
}

// winner: side index or -1 for a draw; tell: the sides that get gameResult, only the winner's on a
// forfeit, which ends 3 - 0 for the winner.
function finish(m, winner, tell) {
  if (m.over) return;
  m.over = true;
  if (tell.length === 1) [m.state.team1Goals, m.state.team2Goals] = winner ? [0, 3] : [3, 0];
  clearTimeout(m.timer);
  m.forfeit.forEach(t => clearTimeout(t));
  if (m.stop) m.stop();
  if (m.resume) m.resume();
  m.sides.forEach((p, i) => {
    if (p.match === m) p.match = null;
    if (winner === i) {
      p.profile.coin += 2 * m.entry;
      p.profile.point += 10;
    }
    if (winner === -1) p.profile.coin += m.entry;
  });
  tell.forEach(i => send(m.sides[i], 'gameResult', m.state));
}

function runningMatch(player) {
  const m = player && player.match;
  return m && !m.over ? m : null;
}

// Not back (and continuing) within RECONNECT_MS: the other side wins.
function armForfeit(m, side) {
  clearTimeout(m.forfeit[side]);
  m.forfeit[side] = setTimeout(() => finish(m, 1 - side, [1 - side]), RECONNECT_MS);
}

function leaveMatch(player) {
  const m = runningMatch(player);
  if (!m) return;
  const side = m.sides.indexOf(player);
  m.away[side] = true;
  m.paused = true;
  send(m.sides[1 - side], 'oponentDisconnected', { time: RECONNECT_MS });
  armForfeit(m, side);
}

function continueGame(ctx) {
  const m = runningMatch(ctx.me);
  if (m) {
    const side = m.sides.indexOf(ctx.me);
    clearTimeout(m.forfeit[side]);
    m.away[side] = false;
    if (!m.away.some(Boolean)) {
      m.paused = false;
      if (m.resume) m.resume();
    }
  }
  ctx.socket.emit('continueGameResponse', { valid: !!m });
}

function killGame(ctx) {
  const m = runningMatch(ctx.me);
  if (m) {
    const side = m.sides.indexOf(ctx.me);
    finish(m, 1 - side, [1 - side]);
  }
  ctx.socket.emit('killGameResponse', {});
}

function selectMatchTM(ctx, req) {
  const m = runningMatch(ctx.me);
  const pick = toInt(req.tmIndex);
  if (m && pick >= 0 && pick <= 2) m.picks[m.sides.indexOf(ctx.me)] = pick;
}

// ---- other events ----
function signInPlayer(ctx, req) {
  const deviceId = str(req.deviceId);
  let player = players.get(str(req.id));
  if (player && player.deviceId !== deviceId) return ctx.socket.emit('signInResponse', { valid: false });
  if (!player) player = newGuest(deviceId);
  attach(ctx.socket, player);
  ctx.socket.emit('signInResponse', loginOut(player));
  const m = runningMatch(player);
  if (!m) return;
  const side = m.sides.indexOf(player);
  if (m.away[side]) armForfeit(m, side);
  ctx.socket.emit('userIsInGame', {});
}

function profileIsValid(own, p) {
  const avatar = toInt(p.avatar);
  const optional = v => v === undefined || typeof v === 'string';
  return !blank(p.teamName) && !blank(p.ownerName)
    && own.ownedKits.includes(toInt(p.kit)) && own.ownedTeamLogos.includes(toInt(p.teamLogo))
    && Number.isInteger(avatar) && avatar >= 0 && avatar < data.avatarCount
    && optional(p.city) && optional(p.state);
}

function updateProfile(ctx, req) {
  const p = body(req.newProfile);
  const valid = !!ctx.me && profileIsValid(ctx.me.profile, p);
  if (valid) {
    const own = ctx.me.profile;
    own.teamName = p.teamName.trim();
    own.ownerName = p.ownerName.trim();
    for (const key of ['avatar', 'kit', 'teamLogo']) own[key] = toInt(p[key]);
    for (const key of ['city', 'state']) if (p[key] !== undefined) own[key] = p[key];
  }
  ctx.socket.emit('updateProfileResponse', { valid });
}

function setParentRefrralCode(ctx, req) {
  const me = ctx.me;
  const code = str(req.referralCode);
  const parent = byRefCode.get(code);
  const reason = !me ? 'not signed in'
    : !code ? 'empty code'
    : me.profile.parentRefrralCode ? 'you set code once'
    : parent === me ? 'this is your own code'
    : !parent ? 'unknown code' : '';
  if (!reason) {
    me.profile.parentRefrralCode = code;
    me.profile.coin += REFERRAL_BONUS;
    parent.profile.coin += REFERRAL_BONUS;
  }
  ctx.socket.emit('setParentRefrralCodeResponse', { valid: !reason, reason, coin: me ? me.profile.coin : 0 });
}

function verifyEmail(ctx, req) {
  const me = ctx.me;
  const email = str(req.email);
  const reply = (reason, player) => ctx.socket.emit('verifyEmailResult', {
    valid: !reason, reason, _id: player ? player.profile._id : '',
    ownRefrralCode: player ? Number(player.profile.ownRefrralCode) : 0,
  });
  if (!me) return reply('not signed in');
  if (!email || !str(req.token)) return reply('email and token are needed');
  const owner = byEmail.get(email.toLowerCase());
  if (owner) {
    owner.deviceId = me.deviceId;
    return reply('', owner);
  }
  if (me.profile.email) return reply('this account has another email');
  me.profile.email = email;
  byEmail.set(email.toLowerCase(), me);
  reply('', me);
}

function changeTeamFormation(ctx, req) {
  const formation = str(req.formation);
  const valid = !!ctx.me && data.formations.includes(formation);
  if (valid) ctx.me.profile.team.formation = formation;
  ctx.socket.emit('changeTeamFormationResponse', { valid });
}

function buyThisTm(ctx, req) {
  const me = ctx.me;
  const d = defaultsById.get(str(body(req.teamMemberData)._id));
  const reason = !me ? 'not signed in' : !d ? 'unknown player' : me.profile.coin < price(d) ? 'not enough coins' : '';
  let playerCode = '';
  if (!reason) {
    me.profile.coin -= price(d);
    playerCode = newCode(d.playerCode);
    me.profile.team.members.push(playerCode);
  }
  ctx.socket.emit('buyThisTmResponse', { valid: !reason, reason, profile: me ? me.profile : null, playerCode });
}

function sellThisTm(ctx, req) {
  const me = ctx.me;
  const cardId = str(req.cardId);
  const members = me ? me.profile.team.members : [];
  const index = members.indexOf(cardId);
  const d = index >= 0 ? defaultOf(cardId) : null;
  const reason = !me ? 'not signed in'
    : !d ? 'not a member of your team'
    : d.mainStaticParams[3] === 'Normal' ? 'normal cards can not be sold'
    : members.length <= MIN_TEAM ? `a team needs ${MIN_TEAM} members` : '';
  if (!reason) {
    members.splice(index, 1);
    me.profile.coin += price(d);
    const p = me.profile;
    if (p.captain === index) p.captain = 0;
    else if (p.captain > index) p.captain--;
  }
  ctx.socket.emit('sellThisTmRespone', { valid: !reason, reason, cardId });
}

function sellThisStaffCard(ctx, req) {
  const me = ctx.me;
  const staffCode = str(req.staffCode);
  const owned = me ? me.profile.ownedManagementCards : [];
  const index = owned.indexOf(staffCode);
  const reason = !me ? 'not signed in' : index < 0 ? 'you do not own this card' : '';
  if (!reason) {
    owned.splice(index, 1);
    me.profile.coin += parseInt(staffOf(staffCode).staffData.mainStaticParams[7], 10) || 0;
  }
  ctx.socket.emit('sellThisStaffCardResponse', { valid: !reason, reason, staffCode });
}

const divisionOf = profile => data.divisions.filter(min => profile.point >= min).length;

function boardRow(all, player) {
  const p = player.profile;
  const rankAmong = same => all.filter(o => same(o.profile)).indexOf(player) + 1;
  return {
    teamName: p.teamName, point: String(p.point), pointRank: all.indexOf(player) + 1,
    cityRank: rankAmong(o => o.city === p.city),
    divisionRank: rankAmong(o => divisionOf(o) === divisionOf(p)),
    countryRank: all.indexOf(player) + 1,
  };
}

function getScoreBoard(ctx, req) {
  const amount = toInt(req.amount) > 0 ? toInt(req.amount) : 10;
  const all = [...players.values()].sort((a, b) => b.profile.point - a.profile.point);
  const me = ctx.me;
  const count = same => String(me ? all.filter(o => same(o.profile, me.profile)).length : 0);
  ctx.socket.emit('getScoreBoardResponse', {
    top: all.slice(0, amount).map(p => boardRow(all, p)),
    myStatics: me ? boardRow(all, me) : null,
    allCityMembers: count((a, b) => a.city === b.city),
    allDivisionMembers: count((a, b) => divisionOf(a) === divisionOf(b)),
    allCountryMembers: String(all.length),
  });
}

function setFirebaseId(ctx, req) {
  const me = ctx.me;
  const fireBaseId = str(req.fireBaseId);
  if (!me || !fireBaseId) return;
  me.profile.userFireBaseId = fireBaseId;
  if (me.rewardDay === today()) return;
  me.rewardDay = today();
  const token = unique(usedTokens, () => hex(16));
  usedTokens.add(token);
  me.tokens.set(token, REWARD_AMOUNT);
  if (!pushQueues.has(fireBaseId)) pushQueues.set(fireBaseId, []);
  pushQueues.get(fireBaseId).push({ type: 'coinReward', amount: String(REWARD_AMOUNT), token });
}

function rewardCoin(ctx, req) {
  const me = ctx.me;
  const token = str(req.token);
  const amount = me ? me.tokens.get(token) : undefined;
  const reason = !me ? 'not signed in' : amount === undefined ? 'unknown or used token' : '';
  if (!reason) {
    me.tokens.delete(token);
    me.profile.coin += amount;
  }
  ctx.socket.emit('rewardCoinResponse', { valid: !reason, reason, coin: me ? me.profile.coin : 0 });
}

function getAllDefaultPlayers(ctx) {
  ctx.socket.emit('getAllDefaultPlayersResponse', { data: data.defaultPlayers.map(d => defaultOut(d, ctx.host)) });
}

function test(ctx) {
  ctx.socket.emit('testResponse', { code: ++testCode });
}

const handlers = {
  signInPlayer, updateProfile, setParentRefrralCode, verifyEmail, startMatch, selectMatchTM, continueGame,
  killGame, changeTeamFormation, buyThisTm, sellThisTm, sellThisStaffCard, getScoreBoard, setFirebaseId,
  rewardCoin, getAllDefaultPlayers, test,
};

// ---- HTTP ----
function crc32(buf) {
  let c = ~0;
  for (const b of buf) {
    c ^= b;
    for (let k = 0; k < 8; k++) c = (c >>> 1) ^ (0xEDB88320 & -(c & 1));
  }
  return ~c >>> 0;
}

function pngChunk(type, content) {
  const head = Buffer.alloc(4);
  head.writeUInt32BE(content.length);
  const typed = Buffer.concat([Buffer.from(type, 'ascii'), content]);
  const crc = Buffer.alloc(4);
  crc.writeUInt32BE(crc32(typed));
  return Buffer.concat([head, typed, crc]);
}

// A 1x1 white RGBA PNG.
function blankPng() {
  const header = Buffer.alloc(13);
  header.writeUInt32BE(1, 0);
  header.writeUInt32BE(1, 4);
  header[8] = 8; // bit depth
  header[9] = 6; // RGBA
  const pixels = Buffer.from([0, 255, 255, 255, 255]); // filter byte + one pixel
  return Buffer.concat([
    Buffer.from('89504e470d0a1a0a', 'hex'), pngChunk('IHDR', header),
    pngChunk('IDAT', zlib.deflateSync(pixels)), pngChunk('IEND', Buffer.alloc(0)),
  ]);
}
const PNG = blankPng();

const hostOf = headers => headers.host || `127.0.0.1:${PORT}`;

function sendJson(res, status, value) {
  const text = JSON.stringify(value);
  res.writeHead(status, { 'Content-Type': 'application/json; charset=utf-8', 'Content-Length': Buffer.byteLength(text) });
  res.end(text);
}

function api(req, res, route) {
  if (req.headers.authorization !== AUTH) return sendJson(res, 401, { error: 'unauthorized' });
  if (/^applicationsVersion\/update\/?$/.test(route)) return sendJson(res, 200, data.updateInfo);
  const cards = route.match(/^cards\/importedCards\/([^/]+)\/?$/);
  const player = cards && players.get(decodeURIComponent(cards[1]));
  if (player) return sendJson(res, 200, player.profile.ownedManagementCards.map(c => staffOut(c, hostOf(req.headers))));
  sendJson(res, 404, { error: cards ? 'unknown player' : 'not found' });
}

function onRequest(req, res) {
  const route = new URL(req.url, 'http://localhost').pathname;
  const push = route.match(/^\/push\/([^/]+)$/);
  if (!route.startsWith('/push/')) console.log('http', req.method, route);
  if (req.method !== 'GET' && req.method !== 'HEAD') return sendJson(res, 404, { error: 'not found' });
  if (route.startsWith('/images/')) {
    res.writeHead(200, { 'Content-Type': 'image/png', 'Content-Length': PNG.length });
    return res.end(PNG);
  }
  if (push && req.method === 'GET') {
    const id = decodeURIComponent(push[1]);
    const queued = pushQueues.get(id) || [];
    pushQueues.delete(id);
    return sendJson(res, 200, queued);
  }
  if (route.startsWith('/api/v1/')) return api(req, res, route.slice('/api/v1/'.length));
  sendJson(res, 404, { error: 'not found' });
}

// ---- start ----
const server = http.createServer(onRequest);
const io = new Server(server, { allowEIO3: true });

io.on('connection', socket => {
  console.log('connected', socket.id);
  for (const [event, handler] of Object.entries(handlers)) {
    socket.on(event, arg => {
      if (event !== 'test') console.log(socket.id, event);
      const ctx = { socket, me: bySocket.get(socket.id), host: hostOf(socket.handshake.headers) };
      try {
        handler(ctx, body(arg));
      } catch (e) {
        console.error(event, 'failed:', e);
      }
    });
  }
  socket.on('disconnect', () => {
    console.log('disconnected', socket.id);
    detach(socket);
  });
  socket.emit('register', {});
});

server.listen(PORT, '127.0.0.1', () => console.log(`listening on ${server.address().port}`));
