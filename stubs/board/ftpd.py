#!/usr/bin/python3
# Stand-in for the board's OS FTP service: serves the firmware's folder (the runtime folder) as its
# root to the one user that the firmware sets, whose "user:password" the board stand-in's
# NTLMSetUserInfo writes to <folder>/ftp.user and this service reads again at each login. As on the
# board's file system, names are found whatever their case.
#   ftpd.py FOLDER PORT     (on 127.0.0.1, with Debian's python3-pyftpdlib)
import os
import sys
from pyftpdlib.authorizers import AuthenticationFailed, DummyAuthorizer
from pyftpdlib.filesystems import AbstractedFS
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer

folder, port = os.path.abspath(sys.argv[1]), int(sys.argv[2])


class Authorizer(DummyAuthorizer):
    def validate_authentication(self, username, password, handler):
        try:
            with open(os.path.join(folder, "ftp.user")) as f:
                user, pwd = f.read().strip().split(":", 1)
        except (OSError, ValueError):
            raise AuthenticationFailed("No FTP user is set")
        self.user_table.clear()
        self.add_user(user, pwd, folder, perm="elradfmwMT")
        DummyAuthorizer.validate_authentication(self, username, password, handler)


class FileSystem(AbstractedFS):
    def ftp2fs(self, ftppath):
        path = self.root
        for part in AbstractedFS.ftp2fs(self, ftppath)[len(self.root):].split(os.sep):
            if part:
                same = [n for n in (os.listdir(path) if os.path.isdir(path) else []) if n.lower() == part.lower()]
                path = os.path.join(path, part if part in same or not same else same[0])
        return path


FTPHandler.authorizer = Authorizer()
FTPHandler.abstracted_fs = FileSystem
FTPServer(("127.0.0.1", port), FTPHandler).serve_forever()
