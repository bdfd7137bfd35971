#!/bin/sh
# Stand-in for the disc burner (the program under the DiscBurner value of Programs.APP_PATHS_REG_KEY): burns nothing; appends the DVD folder and options it was started with, one a line, to $TMPDIR/discburner.log.
printf '%s\n' "$@" >> "${TMPDIR:-/tmp}/discburner.log"
