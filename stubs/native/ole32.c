/* Stand-in for COM activation (ole32's CoCreateInstance) and the Windows Media Player
   object it makes. Its vtables follow the WMPLib declarations in ../DeviceStubs/WMPLib.cs:
   QueryInterface, AddRef, Release, then the members in declaration order, each returning
   an HRESULT with a property's value through its last argument. The player keeps the URL,
   playing or stopped, the volume and mute, and writes each call to stderr. No sound. */
#include <stdio.h>
#include <stdlib.h>

typedef int HRESULT;
typedef unsigned short WCHAR;

typedef struct Player Player;

typedef struct
{
	HRESULT (*QueryInterface)(void *self, const void *iid, void **out);
	unsigned (*AddRef)(void *self);
	unsigned (*Release)(void *self);
	HRESULT (*close)(Player *self);
	HRESULT (*put_URL)(Player *self, const WCHAR *url);
	HRESULT (*get_controls)(Player *self, void **out);
	HRESULT (*get_settings)(Player *self, void **out);
} PlayerVtbl;

typedef struct
{
	HRESULT (*QueryInterface)(void *self, const void *iid, void **out);
	unsigned (*AddRef)(void *self);
	unsigned (*Release)(void *self);
	HRESULT (*play)(void *self);
	HRESULT (*stop)(void *self);
} ControlsVtbl;

typedef struct
{
	HRESULT (*QueryInterface)(void *self, const void *iid, void **out);
	unsigned (*AddRef)(void *self);
	unsigned (*Release)(void *self);
	HRESULT (*get_volume)(void *self, int *out);
	HRESULT (*put_volume)(void *self, int volume);
	HRESULT (*put_mute)(void *self, short mute);
} SettingsVtbl;

/* controls and settings are parts of the player: each part points back at it */
typedef struct
{
	const void *vtbl;
	Player *player;
} Part;

struct Player
{
	const PlayerVtbl *vtbl;
	Part controls;
	Part settings;
	unsigned refs;
	char *url;
	int playing;
	int volume;
	int mute;
};

static Player *owner(void *self)
{
	return ((Part *)self)->player;
}

static void say(const char *what)
{
	fprintf(stderr, "wmp: %s\n", what);
	fflush(stderr);
}

static HRESULT QueryInterface(void *self, const void *iid, void **out)
{
	*out = self;
	return 0;
}

static unsigned AddRef(void *self)
{
	return ++((Player *)self)->refs;
}

static unsigned Release(void *self)
{
	Player *p = self;
	return p->refs > 0 ? --p->refs : 0;
}

static unsigned PartAddRef(void *self)
{
	return ++owner(self)->refs;
}

static unsigned PartRelease(void *self)
{
	return Release(owner(self));
}

static HRESULT player_close(Player *self)
{
	self->playing = 0;
	say("close");
	return 0;
}

static HRESULT player_put_URL(Player *self, const WCHAR *url)
{
	size_t n = 0, i;
	while (url != NULL && url[n] != 0)
		n++;
	free(self->url);
	self->url = malloc(n + 1);
	for (i = 0; i < n; i++)
		self->url[i] = url[i] < 128 ? (char)url[i] : '?';
	self->url[n] = 0;
	fprintf(stderr, "wmp: URL %s\n", self->url);
	fflush(stderr);
	return 0;
}

static HRESULT player_get_controls(Player *self, void **out)
{
	self->refs++;
	*out = &self->controls;
	return 0;
}

static HRESULT player_get_settings(Player *self, void **out)
{
	self->refs++;
	*out = &self->settings;
	return 0;
}

static HRESULT controls_play(void *self)
{
	owner(self)->playing = 1;
	say("play");
	return 0;
}

static HRESULT controls_stop(void *self)
{
	owner(self)->playing = 0;
	say("stop");
	return 0;
}

static HRESULT settings_get_volume(void *self, int *out)
{
	*out = owner(self)->volume;
	return 0;
}

static HRESULT settings_put_volume(void *self, int volume)
{
	Player *p = owner(self);
	p->volume = volume < 0 ? 0 : volume > 100 ? 100 : volume;
	fprintf(stderr, "wmp: volume %d\n", p->volume);
	fflush(stderr);
	return 0;
}

static HRESULT settings_put_mute(void *self, short mute)
{
	owner(self)->mute = mute != 0;
	fprintf(stderr, "wmp: mute %d\n", owner(self)->mute);
	fflush(stderr);
	return 0;
}

static const PlayerVtbl player_vtbl = { QueryInterface, AddRef, Release,
	player_close, player_put_URL, player_get_controls, player_get_settings };
static const ControlsVtbl controls_vtbl = { QueryInterface, PartAddRef, PartRelease,
	controls_play, controls_stop };
static const SettingsVtbl settings_vtbl = { QueryInterface, PartAddRef, PartRelease,
	settings_get_volume, settings_put_volume, settings_put_mute };

HRESULT CoCreateInstance(const void *clsid, void *outer, unsigned context, const void *iid, void **out)
{
	Player *p = calloc(1, sizeof(Player));
	p->vtbl = &player_vtbl;
	p->controls.vtbl = &controls_vtbl;
	p->controls.player = p;
	p->settings.vtbl = &settings_vtbl;
	p->settings.player = p;
	p->refs = 1;
	p->volume = 50;
	*out = p;
	return 0;
}
