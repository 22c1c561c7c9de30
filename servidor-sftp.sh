#!/usr/bin/env bash
# Da a esta máquina un servidor SFTP real para las pruebas y el ejemplo: OpenSSH en 127.0.0.1:2222
# con el usuario sftpprueba (contraseña prueba123). Necesita root; una segunda ejecución no cambia nada.
set -e
Escucha() { (exec 3<>/dev/tcp/127.0.0.1/2222) 2>/dev/null; }
if [ ! -x /usr/sbin/sshd ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y openssh-server
fi
if ! id sftpprueba >/dev/null 2>&1; then
    useradd -m sftpprueba
    echo 'sftpprueba:prueba123' | chpasswd
fi
mkdir -p /run/sshd
if ! Escucha; then
    /usr/sbin/sshd -p 2222 -o ListenAddress=127.0.0.1 -o PasswordAuthentication=yes -o UsePAM=no
fi
for i in $(seq 50); do
    Escucha && exit 0
    sleep 0.2
done
echo "sshd no responde en 127.0.0.1:2222" >&2
exit 1
