/*
 * Stand-in for irlrnapi.dll and the IR learning modules it drives, for machines where
 * neither can be had (see README.md). The DLL's own work is done for real: the API-side
 * buffer of IR commands and their names, the summary buffer, command files, receive
 * timeouts, port and socket handles, and this machine's network cards. The modules behind
 * it are plain in-memory records: no Modbus framing, no serial line, no packets.
 * A module's IR receiver reads ir-in.bin, its IR emitter appends to ir-out.txt (both in the
 * working directory). Built by irlrnapi.targets as irlrnapi.dll.so.
 */
#include <arpa/inet.h>
#include <ctype.h>
#include <ifaddrs.h>
#include <net/if.h>
#include <netinet/in.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>

/* The stand-in hardware */
#define API_VERSION 0x02000000u
#define API_DATE 0x20261213u
#define COM_PORTS 8
#define MODULE_INDEX 1
#define SLOTS 64
#define SIGNAL_MAX 512
#define NAME_LEN_MAX 31
#define SUMMARY_LEN 50
#define DEVICES_MAX 48
#define HANDLES 16
#define NICS_MAX 16
#define ETH_IP 0x7F000001u        /* 127.0.0.1 */
#define ETH_MASK 0xFF000000u      /* 255.0.0.0 */
#define ETH_MAC 0x0000020000000001ull
#define ETH_FW_VER 0x01000000u
#define FILE_TAG "IRLRNAPI-CMDS 1"

/* Return codes, as in IrApiCharpLib.cs */
enum {
    IR_E_OK = 0, IR_E_COM_STATUS_AVAIL = 1, IR_E_IRCMD_DATA_EMPTY = 0, IR_E_IRCMD_DATA_EXIST = 1,
    IR_E_RESET_OK = 2, IR_E_FUNC_ERR = 17, IR_E_COM_STATUS_ERR, IR_E_OPEN_COM_ERR,
    IR_E_ILL_BAUD_IDX, IR_E_ILL_DATA_BIT, IR_E_ILL_STOP_BIT, IR_E_ILL_PARITY,
    IR_E_MODNAME_INVALID, IR_E_SEND_MBCMD_ERR, IR_E_SEND_MBCMD_FLASH_ERR, IR_E_ILL_SUMMARY_LEN,
    IR_E_DEVICE_QTY_ERR, IR_E_IRCMD_TOTAL_QTY_ERR, IR_E_IRCMD_SUM_QTY_ERR,
    IR_E_ILL_MODULE_INDEX, IR_E_ILL_IRCMD_NO, IR_E_DEVICE_NAME_ARR_UNDERSIZE,
    IR_E_IRCMD_NAME_ARR_UNDERSIZE, IR_E_DEVICE_NAME_ARR_OVERSIZE, IR_E_IRCMD_NAME_ARR_OVERSIZE,
    IR_E_LRNCMD_LEN_EXCEED_MAX, IR_E_RESET_COM_ERR, IR_E_RESET_MODULE_FAIL,
    IR_E_IRCMD_TOTALQTY_NOMATCH, IR_E_OPEN_FILE_ERROR, IR_E_CLOSE_FILE_ERROR,
    IR_E_IR_FILE_FORMAT_ERR, IR_E_SOCKET_BIND_ERR, IR_E_SOCKET_CONN_TOUT, IR_E_SOCKET_RECV_TOUT,
    IR_E_SOCKET_INVALID = -1
};

#pragma pack(push, 1)
typedef struct {
    uint8_t ucBaudrateIndex, ucData, ucParity, ucStop, ucNetID;
    uint16_t usMBRespDlyT, usGapTime;
} BasicSetParams;
typedef struct {
    uint32_t ulIPAddr, ulMaskAddr, ulGWAddr, ulIdleTOut;
    uint8_t ucNetID, ucAddrType;
    uint16_t usGapTime;
} BasicSetParamsMTCP;
typedef struct {
    uint64_t dwlMacAddr;
    uint32_t ulIPAddr, ulMaskAddr, ulGWAddr, ulFwVer, ulIdleTOut;
    uint8_t ucNetID, ucAddrType, ucHwMode, ucModIndex;
} SearchRespEth;
#pragma pack(pop)

typedef struct {
    uint16_t len;
    uint8_t sig[SIGNAL_MAX];
    char dev[NAME_LEN_MAX + 1], cmd[NAME_LEN_MAX + 1];
} Slot;

typedef struct {
    BasicSetParams ser;       /* a module on a COM port */
    BasicSetParamsMTCP eth;   /* the Ethernet module */
    int learning;
    size_t learned_len;
    uint8_t learned[SIGNAL_MAX + 1];
    Slot slots[SLOTS];
    uint16_t summary[SUMMARY_LEN];
} Module;

typedef struct { char kind; int linked; uint32_t addr; uint8_t net; } Socket;   /* kind 'T' or 'U' */
typedef struct { char name[IF_NAMESIZE]; uint32_t addr, mask; } Nic;

static int com_open[COM_PORTS + 1];
static Module com_mod[COM_PORTS + 1], eth_mod;
static Slot api[SLOTS];
static uint16_t api_summary[SUMMARY_LEN];
static Socket sock[HANDLES];
static int found_cnt;
static int tout_rtu = 1000, tout_tcp = 1000, tout_udp = 1000;

static void __attribute__((constructor)) power_on(void)
{
    BasicSetParams ser = { 5, 8, 'N', 1, 1, 10, 100 };
    int p;
    for (p = 1; p <= COM_PORTS; p++) com_mod[p].ser = ser;
    eth_mod.eth.ulIPAddr = htonl(ETH_IP);      /* addresses are kept as in_addr.s_addr */
    eth_mod.eth.ulMaskAddr = htonl(ETH_MASK);
    eth_mod.eth.ucNetID = 1;
    eth_mod.eth.usGapTime = 100;
}

/* ----- how a call reaches a module ----- */
static Module *port_module(uint8_t port)
{
    return port >= 1 && port <= COM_PORTS && com_open[port] ? &com_mod[port] : NULL;
}

static int com(uint8_t port, uint8_t net, Module **m)
{
    if (!(*m = port_module(port))) return IR_E_COM_STATUS_ERR;
    return net != (*m)->ser.ucNetID ? IR_E_SEND_MBCMD_ERR : IR_E_OK;
}

static Module *reach(uint32_t addr, uint8_t net)
{
    return eth_mod.eth.ulIPAddr == addr && eth_mod.eth.ucNetID == net ? &eth_mod : NULL;
}

static Socket *handle(int h, char kind)
{
    return h >= 0 && h < HANDLES && sock[h].kind == kind ? &sock[h] : NULL;
}

static int linked(int h, char kind, Module **m)
{
    Socket *s = handle(h, kind);
    if (!s || !s->linked) return IR_E_SOCKET_INVALID;
    return (*m = reach(s->addr, s->net)) ? IR_E_OK : IR_E_SOCKET_RECV_TOUT;
}

static int sock_new(char kind, uint32_t addr, uint8_t net)
{
    int h;
    for (h = 0; h < HANDLES; h++)
        if (!sock[h].kind) {
            Socket s = { kind, kind == 'U', addr, net };
            sock[h] = s;
            return h;
        }
    return IR_E_SOCKET_INVALID;
}

static int sock_close(int h, char kind)
{
    Socket *s = handle(h, kind);
    if (!s) return IR_E_SOCKET_INVALID;
    memset(s, 0, sizeof *s);
    return IR_E_OK;
}

static int nics(Nic *out)
{
    struct ifaddrs *all, *a;
    int n = 0;
    if (getifaddrs(&all)) return 0;
    for (a = all; a && n < NICS_MAX; a = a->ifa_next)
        if (a->ifa_addr && a->ifa_addr->sa_family == AF_INET) {
            snprintf(out[n].name, sizeof out[n].name, "%s", a->ifa_name);
            out[n].addr = ((struct sockaddr_in *)a->ifa_addr)->sin_addr.s_addr;
            out[n].mask = a->ifa_netmask ? ((struct sockaddr_in *)a->ifa_netmask)->sin_addr.s_addr : 0xFFFFFFFFu;
            n++;
        }
    freeifaddrs(all);
    return n;
}

/* The card of this machine that holds addr, or NULL */
static const Nic *local(uint32_t addr)
{
    static Nic list[NICS_MAX];
    int i, n = nics(list);
    for (i = 0; i < n; i++)
        if (list[i].addr == addr) return &list[i];
    return NULL;
}

/* ----- each job's work, once, on a module ----- */
static int line_check(uint8_t baud, uint8_t data, uint8_t parity, uint8_t stop)
{
    if (baud > 9) return IR_E_ILL_BAUD_IDX;
    if (data != 7 && data != 8) return IR_E_ILL_DATA_BIT;
    if (parity != 'N' && parity != 'O' && parity != 'E') return IR_E_ILL_PARITY;
    if (stop != 1 && stop != 2) return IR_E_ILL_STOP_BIT;
    return IR_E_OK;
}

static int reboot(Module *m)
{
    m->learning = 0;
    m->learned_len = 0;
    return IR_E_OK;
}

static int eth_set(Module *m, BasicSetParamsMTCP s, uint8_t reset)
{
    m->eth = s;
    return reset ? reboot(m) : IR_E_OK;
}

static int lrn_mode(Module *m, uint8_t mode)
{
    m->learning = mode == 1;
    if (m->learning) m->learned_len = 0;
    return IR_E_OK;
}

/* The receiver sees ir-in.bin while the module is in learn mode */
static int learn_ok(Module *m, uint16_t *ok)
{
    FILE *f;
    if (m->learning && !m->learned_len && (f = fopen("ir-in.bin", "rb"))) {
        m->learned_len = fread(m->learned, 1, sizeof m->learned, f);
        fclose(f);
    }
    *ok = m->learned_len > 0;
    return IR_E_OK;
}

static Slot *slot(Slot *slots, uint16_t n)
{
    return n >= 1 && n <= SLOTS ? &slots[n - 1] : NULL;
}

static int after_learn(Module *m, uint16_t n)
{
    Slot *s = slot(api, n);
    if (!s) return IR_E_ILL_IRCMD_NO;
    if (!m->learned_len) return IR_E_FUNC_ERR;
    if (m->learned_len > SIGNAL_MAX) return IR_E_LRNCMD_LEN_EXCEED_MAX;
    memset(s, 0, sizeof *s);
    s->len = (uint16_t)m->learned_len;
    memcpy(s->sig, m->learned, s->len);
    return IR_E_OK;
}

static int transfer(Slot *to, Slot *from, uint16_t n)
{
    if (!slot(to, n)) return IR_E_ILL_IRCMD_NO;
    to[n - 1] = from[n - 1];
    return IR_E_OK;
}

static void put_hex(FILE *f, const Slot *s)
{
    int i;
    for (i = 0; i < s->len; i++) fprintf(f, "%02x", s->sig[i]);
    fputc('\n', f);
}

/* The emitter: one line in ir-out.txt a signal sent */
static int send_ir(Slot *slots, uint16_t n, uint8_t ch)
{
    Slot *s = slot(slots, n);
    FILE *f;
    if (!s) return IR_E_ILL_IRCMD_NO;
    if (!s->len || !(f = fopen("ir-out.txt", "a"))) return IR_E_FUNC_ERR;
    fprintf(f, "%u ", ch);
    put_hex(f, s);
    fclose(f);
    return IR_E_OK;
}

static int chk_name(uint16_t *index)
{
    *index = MODULE_INDEX;
    return IR_E_OK;
}

/* Copies a summary after checking the module index, the length and the counts in it */
static int summary(uint16_t *to, const uint16_t *from, uint16_t index, uint16_t cnt)
{
    int i, sum = 0;
    if (index != MODULE_INDEX) return IR_E_ILL_MODULE_INDEX;
    if (cnt < SUMMARY_LEN) return IR_E_ILL_SUMMARY_LEN;
    if (from[0] > DEVICES_MAX) return IR_E_DEVICE_QTY_ERR;
    if (from[1] > SLOTS) return IR_E_IRCMD_TOTAL_QTY_ERR;
    for (i = 0; i < from[0]; i++) sum += from[2 + i];
    if (sum != from[1]) return IR_E_IRCMD_SUM_QTY_ERR;
    memmove(to, from, SUMMARY_LEN * sizeof *to);
    return IR_E_OK;
}

/* ----- 1. version ----- */
uint32_t IR_GetAPIVersion(void) { return API_VERSION; }
uint32_t IR_GetAPIDate(void) { return API_DATE; }

/* ----- 2. COM port ----- */
int IR_GetComPortStatus(uint8_t port)
{
    return port >= 1 && port <= COM_PORTS && !com_open[port] ? IR_E_COM_STATUS_AVAIL : IR_E_COM_STATUS_ERR;
}

int IR_OpenCom(uint8_t port, uint8_t baud, uint8_t data, uint8_t parity, uint8_t stop)
{
    int rc = line_check(baud, data, parity, stop);
    if (rc) return rc;
    if (IR_GetComPortStatus(port) != IR_E_COM_STATUS_AVAIL) return IR_E_OPEN_COM_ERR;
    com_open[port] = 1;
    return IR_E_OK;
}

int IR_CloseCom(uint8_t port)
{
    if (!port_module(port)) return IR_E_COM_STATUS_ERR;
    com_open[port] = 0;
    return IR_E_OK;
}

/* ----- 3. module settings, name, reset, timeouts ----- */
int IR_SetBasicSetting(uint8_t port, uint8_t net, BasicSetParams s)
{
    Module *m;
    int rc = com(port, net, &m);
    if (!rc) rc = line_check(s.ucBaudrateIndex, s.ucData, s.ucParity, s.ucStop);
    if (!rc) m->ser = s;
    return rc;
}

int IR_GetBasicSetting(uint8_t port, uint8_t net, BasicSetParams *s)
{ Module *m; int rc = com(port, net, &m); if (!rc) *s = m->ser; return rc; }
int IR_ChkModuleName(uint8_t port, uint8_t net, uint16_t *index)
{ Module *m; int rc = com(port, net, &m); return rc ? rc : chk_name(index); }

int IR_ResetIRModule(uint8_t port)
{
    Module *m = port_module(port);
    if (!m) return IR_E_RESET_COM_ERR;
    reboot(m);
    return IR_E_RESET_OK;
}

int IR_GetModbusRecvTimeout(void) { return tout_rtu; }
void IR_SetModbusRecvTimeout(uint16_t t) { tout_rtu = t; }
int IR_MTCP_GetModbusRecvTimeout(void) { return tout_tcp; }
void IR_MTCP_SetModbusRecvTimeout(uint16_t t) { tout_tcp = t; }
int IR_MUDP_GetModbusRecvTimeout(void) { return tout_udp; }
int IR_MUDP_SetModbusRecvTimeout(uint16_t t) { tout_udp = t; return IR_E_OK; }

/* ----- 4.-8. serial calls on a module ----- */
int IR_LrnModeSet(uint8_t port, uint8_t net, uint8_t mode)
{ Module *m; int rc = com(port, net, &m); return rc ? rc : lrn_mode(m, mode); }
int IR_IsIRLearnOK(uint8_t port, uint16_t *ok, uint16_t tout)
{ Module *m = port_module(port); return m ? learn_ok(m, ok) : IR_E_COM_STATUS_ERR; }
int IR_GetIRCmdAfterLearn(uint8_t port, uint8_t net, uint16_t n)
{ Module *m; int rc = com(port, net, &m); return rc ? rc : after_learn(m, n); }
int IR_DLOneIRDataToModule(uint8_t port, uint8_t net, uint16_t n)
{ Module *m; int rc = com(port, net, &m); return rc ? rc : transfer(m->slots, api, n); }
int IR_LDOneIRDataToAPI(uint8_t port, uint8_t net, uint16_t n)
{ Module *m; int rc = com(port, net, &m); return rc ? rc : transfer(api, m->slots, n); }
int IR_EmitIrSignal(uint8_t port, uint8_t net, uint16_t n, uint8_t ch)
{ Module *m; int rc = com(port, net, &m); return rc ? rc : send_ir(api, n, ch); }
int IR_RunCommand(uint8_t port, uint8_t net, uint16_t n, uint8_t ch)
{ Module *m; int rc = com(port, net, &m); return rc ? rc : send_ir(m->slots, n, ch); }
int IR_SetIRCmdSummary(uint8_t port, uint8_t net, uint16_t index)
{ Module *m; int rc = com(port, net, &m); return rc ? rc : summary(m->summary, api_summary, index, SUMMARY_LEN); }
int IR_SetIRCmdSummary1(uint8_t port, uint8_t net, uint16_t index, const uint16_t *arr, uint16_t cnt)
{ Module *m; int rc = com(port, net, &m); return rc ? rc : summary(m->summary, arr, index, cnt); }
int IR_GetIRCmdSummary(uint8_t port, uint8_t net, uint16_t index, uint16_t *arr, uint16_t cnt)
{ Module *m; int rc = com(port, net, &m); return rc ? rc : summary(arr, m->summary, index, cnt); }

/* ----- 5. the API buffer ----- */
int IR_ChkIrDataExistInBuffer(uint16_t n)
{
    Slot *s = slot(api, n);
    return !s ? IR_E_ILL_IRCMD_NO : s->len ? IR_E_IRCMD_DATA_EXIST : IR_E_IRCMD_DATA_EMPTY;
}

int IR_SetIrDevCmdNameInBuffer(uint16_t n, const uint8_t *dev, uint16_t dev_len, const uint8_t *cmd, uint16_t cmd_len)
{
    Slot *s = slot(api, n);
    if (!s) return IR_E_ILL_IRCMD_NO;
    if (dev_len > NAME_LEN_MAX) return IR_E_DEVICE_NAME_ARR_OVERSIZE;
    if (cmd_len > NAME_LEN_MAX) return IR_E_IRCMD_NAME_ARR_OVERSIZE;
    memset(s->dev, 0, sizeof s->dev);
    memset(s->cmd, 0, sizeof s->cmd);
    memcpy(s->dev, dev, dev_len);
    memcpy(s->cmd, cmd, cmd_len);
    return IR_E_OK;
}

int IR_GetIrDevCmdNameInBuffer(uint16_t n, uint8_t *dev, uint16_t dev_cap, uint16_t *dev_len,
                               uint8_t *cmd, uint16_t cmd_cap, uint16_t *cmd_len)
{
    Slot *s = slot(api, n);
    if (!s) return IR_E_ILL_IRCMD_NO;
    if (dev_cap < strlen(s->dev) + 1) return IR_E_DEVICE_NAME_ARR_UNDERSIZE;
    if (cmd_cap < strlen(s->cmd) + 1) return IR_E_IRCMD_NAME_ARR_UNDERSIZE;
    *dev_len = (uint16_t)strlen(s->dev);
    *cmd_len = (uint16_t)strlen(s->cmd);
    memcpy(dev, s->dev, *dev_len + 1);
    memcpy(cmd, s->cmd, *cmd_len + 1);
    return IR_E_OK;
}

int IR_ClearOneIRLrnDataInAPI(uint16_t n, uint16_t index)
{
    Slot *s = slot(api, n);
    if (index != MODULE_INDEX) return IR_E_ILL_MODULE_INDEX;
    if (!s) return IR_E_ILL_IRCMD_NO;
    s->len = 0;
    memset(s->sig, 0, sizeof s->sig);
    return IR_E_OK;
}

int IR_ClearOneIRDeiveCmdNameInAPI(uint16_t n, uint16_t index)
{
    Slot *s = slot(api, n);
    if (index != MODULE_INDEX) return IR_E_ILL_MODULE_INDEX;
    if (!s) return IR_E_ILL_IRCMD_NO;
    memset(s->dev, 0, sizeof s->dev);
    memset(s->cmd, 0, sizeof s->cmd);
    return IR_E_OK;
}

/* ----- 8. the API's summary buffer ----- */
int IR_GetIRCmdSummaryBuffer(uint16_t index, uint16_t *arr, uint16_t cnt) { return summary(arr, api_summary, index, cnt); }
int IR_SetIRCmdSummaryBuffer(uint16_t index, const uint16_t *arr, uint16_t cnt) { return summary(api_summary, arr, index, cnt); }

/* ----- 9. command files: a tag line, then per slot "<n> <hex>", its device and command names ----- */
int IR_SaveIRCmdsToFile(const char *path)
{
    FILE *f = fopen(path, "w");
    int n;
    if (!f) return IR_E_OPEN_FILE_ERROR;
    fprintf(f, "%s\n", FILE_TAG);
    for (n = 1; n <= SLOTS; n++)
        if (api[n - 1].len) {
            fprintf(f, "%d ", n);
            put_hex(f, &api[n - 1]);
            fprintf(f, "%s\n%s\n", api[n - 1].dev, api[n - 1].cmd);
        }
    n = ferror(f);   /* a write that failed shows when the file is closed */
    return fclose(f) || n ? IR_E_CLOSE_FILE_ERROR : IR_E_OK;
}

static int read_name(FILE *f, char *name)
{
    char buf[NAME_LEN_MAX + 3];
    size_t k;
    if (!fgets(buf, sizeof buf, f) || !(k = strlen(buf)) || buf[k - 1] != '\n' || k > NAME_LEN_MAX + 1) return 0;
    buf[k - 1] = 0;
    strcpy(name, buf);
    return 1;
}

int IR_LoadIRCmdsFromFile(const char *path)
{
    static Slot read[SLOTS];
    char line[2 * SIGNAL_MAX + 16], *p;
    unsigned n, b;
    int pos, rc;
    FILE *f = fopen(path, "r");
    if (!f) return IR_E_OPEN_FILE_ERROR;
    memset(read, 0, sizeof read);
    rc = fgets(line, sizeof line, f) && !strcmp(line, FILE_TAG "\n") ? IR_E_OK : IR_E_IR_FILE_FORMAT_ERR;
    while (!rc && fgets(line, sizeof line, f)) {
        Slot *s;
        if (sscanf(line, "%u %n", &n, &pos) != 1 || n < 1 || n > SLOTS) { rc = IR_E_IR_FILE_FORMAT_ERR; break; }
        s = &read[n - 1];
        for (p = line + pos, s->len = 0; s->len < SIGNAL_MAX && isxdigit((unsigned char)p[0]) &&
             isxdigit((unsigned char)p[1]) && sscanf(p, "%2x", &b) == 1; p += 2)
            s->sig[s->len++] = (uint8_t)b;
        if (!s->len || *p != '\n' || !read_name(f, s->dev) || !read_name(f, s->cmd)) rc = IR_E_IR_FILE_FORMAT_ERR;
    }
    fclose(f);
    if (!rc) memcpy(api, read, sizeof api);
    return rc;
}

/* ----- 10. network cards ----- */
void IR_ChkNIC(int *cnt)
{
    Nic list[NICS_MAX];
    *cnt = nics(list);
}

void IR_GetNICInfo(uint8_t i, uint8_t *desc, int cap, int *len, uint32_t *addr)
{
    Nic list[NICS_MAX];
    size_t k = 0;
    *addr = 0;
    if (i < nics(list)) {
        k = strlen(list[i].name) < (size_t)cap ? strlen(list[i].name) : (size_t)cap;
        memcpy(desc, list[i].name, k);
        *addr = list[i].addr;
    }
    *len = (int)k;
}

/* ----- 11. search ----- */
int IR_EthSearchModules(uint32_t nic, uint8_t *cnt, uint16_t tout)
{
    const Nic *c = local(nic);
    found_cnt = c && !((eth_mod.eth.ulIPAddr ^ c->addr) & c->mask);
    *cnt = (uint8_t)found_cnt;
    return c ? IR_E_OK : IR_E_SOCKET_BIND_ERR;
}

void IR_EthGetSearchModuleInfo(uint16_t i, SearchRespEth *info)
{
    SearchRespEth r = { 0 };
    if (i < found_cnt) {
        r.dwlMacAddr = ETH_MAC;
        r.ulIPAddr = eth_mod.eth.ulIPAddr;
        r.ulMaskAddr = eth_mod.eth.ulMaskAddr;
        r.ulGWAddr = eth_mod.eth.ulGWAddr;
        r.ulFwVer = ETH_FW_VER;
        r.ulIdleTOut = eth_mod.eth.ulIdleTOut;
        r.ucNetID = eth_mod.eth.ucNetID;
        r.ucAddrType = eth_mod.eth.ucAddrType;
        r.ucModIndex = MODULE_INDEX;
    }
    *info = r;
}

/* ----- 12. and 13. Modbus TCP and UDP ----- */
int IR_MTCP_TCPNew(void) { return sock_new('T', 0, 0); }
int IR_MTCP_TCPNew1(uint32_t nic) { return local(nic) ? sock_new('T', 0, 0) : IR_E_SOCKET_INVALID; }
int IR_MTCP_TCPClose(int h) { return sock_close(h, 'T'); }

int IR_MTCP_Connect(int h, uint32_t addr, uint8_t net, uint16_t tout)
{
    Socket *s = handle(h, 'T');
    if (!s) return IR_E_SOCKET_INVALID;
    if (!reach(addr, net)) return IR_E_SOCKET_CONN_TOUT;
    s->linked = 1;
    s->addr = addr;
    s->net = net;
    return IR_E_OK;
}

int IR_MUDP_UDPNew(uint32_t addr, uint8_t net) { return sock_new('U', addr, net); }
int IR_MUDP_UDPNew1(uint32_t nic, uint32_t addr, uint8_t net) { return local(nic) ? sock_new('U', addr, net) : IR_E_SOCKET_INVALID; }
int IR_MUDP_UDPClose(int h) { return sock_close(h, 'U'); }

/* The module echoes the raw message */
int IR_MUDP_BinarySendRecv(int h, const uint8_t *msg, uint16_t len, uint8_t *reply, uint16_t cap, uint16_t *reply_len, uint32_t tout)
{
    Module *m;
    int rc = linked(h, 'U', &m);
    if (rc) return rc;
    *reply_len = len < cap ? len : cap;
    memcpy(reply, msg, *reply_len);
    return IR_E_OK;
}

/* A TCP call and its UDP twin, both on the module their handle reaches */
#define TWINS(name, work, ...) \
    int IR_MTCP_##name(int h, __VA_ARGS__) { Module *m; int rc = linked(h, 'T', &m); return rc ? rc : work; } \
    int IR_MUDP_##name(int h, __VA_ARGS__) { Module *m; int rc = linked(h, 'U', &m); return rc ? rc : work; }

TWINS(GetBasicSetting, (*s = m->eth, IR_E_OK), BasicSetParamsMTCP *s)
TWINS(SetBasicSetting, eth_set(m, s, reset), BasicSetParamsMTCP s, uint8_t reset)
TWINS(LrnModeSet, lrn_mode(m, mode), uint8_t mode)
TWINS(IsIRLearnOK, learn_ok(m, ok), uint16_t *ok, int tout)
TWINS(GetIRCmdAfterLearn, after_learn(m, n), uint16_t n)
TWINS(EmitIrSignal, send_ir(api, n, ch), uint16_t n, uint8_t ch)
TWINS(RunCommand, send_ir(m->slots, n, ch), uint16_t n, uint8_t ch)
TWINS(DLOneIRDataToModule, transfer(m->slots, api, n), uint16_t n)
TWINS(LDOneIRDataToAPI, transfer(api, m->slots, n), uint16_t n)
TWINS(ChkModuleName, chk_name(index), uint16_t *index)
TWINS(GetIRCmdSummary, summary(arr, m->summary, index, cnt), uint16_t index, uint16_t *arr, uint16_t cnt)
TWINS(SetIRCmdSummary, summary(m->summary, api_summary, index, SUMMARY_LEN), uint16_t index)
TWINS(SetIRCmdSummary1, summary(m->summary, arr, index, cnt), uint16_t index, const uint16_t *arr, uint16_t cnt)

int IR_MTCP_RebootIRModule(int h) { Module *m; int rc = linked(h, 'T', &m); return rc ? rc : reboot(m); }
int IR_MUDP_RebootIRModule(int h) { Module *m; int rc = linked(h, 'U', &m); return rc ? rc : reboot(m); }
