/*
 * Lazily starts local FTP/FTPS and SFTP server processes for tests that fetch files over those
 * protocols, and tears them down. Start refuses ports already in use, creates or resets the local
 * account, writes a certificate and both configs into a temp folder, launches the two daemons and
 * waits for their ports; on any failure it disposes what was set up and rethrows. Put records each
 * file it writes so that Dispose can delete them along with the processes, the certificate added
 * to the current user's root store and the temp folder. Dispose clears _dir, so a later Put starts
 * everything again.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace MelveVo.Plugin.Feed.ImportManager.Tests;

/// <summary>
/// Runs vsftpd (FTP, and FTPS with a self-signed certificate trusted for the current user) and OpenSSH's sshd (SFTP)
/// on 127.0.0.1 for a local user; both serve the user's home folder. Needs root and Debian's vsftpd and openssh-server.
/// Started by the first Put, so that only the tests that use them fail when they can't start.
/// </summary>
public sealed class FtpServers : IDisposable
{
    public const string User = "imftp", Password = "Imftp-pass-1";
    public const int FtpPort = 2121, SftpPort = 2222;

    /// <summary>
    /// Null while stopped; Put uses that to decide whether to start.
    /// </summary>
    private string _dir;
    /// <summary>
    /// Order matters: vsftpd is added first and sshd second, which WaitForPort relies on through
    /// indices 0 and 1.
    /// </summary>
    private readonly List<Process> _processes = new();
    private readonly List<string> _files = new();
    /// <summary>
    /// Lines from both daemons' output are appended from event threads, hence the lock; the text
    /// goes into failure messages.
    /// </summary>
    private readonly System.Text.StringBuilder _output = new();
    private X509Certificate2 _certificate;

    public string Home => $"/home/{User}";

    private void Start()
    {
        // The first port that already accepts a connection throws before anything is created.
        foreach (var port in new[] { FtpPort, SftpPort }.Where(Listens))
            throw new InvalidOperationException($"127.0.0.1:{port} is already in use: the FTP/SFTP servers can't start.");
        _dir = Directory.CreateTempSubdirectory("ftpservers-").FullName;
        try
        {
            // A non-zero exit from id means no such account yet; the password is set on every
            // start either way.
            if (Run("id", User) != 0)
                Check(Run("useradd", "-m", "-s", "/bin/bash", User), "useradd");
            Check(Run("sh", "-c", $"echo '{User}:{Password}' | chpasswd"), "chpasswd");

            //FTP and FTPS (TLS optional) on one vsftpd
            _certificate = CreateCertificate();
            File.WriteAllText(Path.Combine(_dir, "cert.pem"), _certificate.ExportCertificatePem());
            File.WriteAllText(Path.Combine(_dir, "key.pem"), _certificate.GetRSAPrivateKey().ExportPkcs8PrivateKeyPem());
            using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadWrite);
                // A copy loaded from the raw certificate bytes, without the private key, goes into
                // the current user's root store; Dispose removes it again.
                store.Add(X509CertificateLoader.LoadCertificate(_certificate.RawData));
            }
            Directory.CreateDirectory(Path.Combine(_dir, "empty"));
            // background=NO keeps vsftpd in the foreground so the tracked process is the daemon
            // itself; TLS is offered but not required, and passive data ports are 30000 to 30100.
            File.WriteAllText(Path.Combine(_dir, "vsftpd.conf"), string.Join('\n',
                "listen=YES", "listen_address=127.0.0.1", $"listen_port={FtpPort}", "background=NO", "anonymous_enable=NO",
                "local_enable=YES", "write_enable=YES", "pasv_enable=YES", "pasv_address=127.0.0.1", "pasv_min_port=30000",
                "pasv_max_port=30100", "connect_from_port_20=NO", "seccomp_sandbox=NO", "isolate=NO", "isolate_network=NO",
                "pam_service_name=vsftpd", $"secure_chroot_dir={_dir}/empty", "ssl_enable=YES", "allow_anon_ssl=NO",
                "force_local_logins_ssl=NO", "force_local_data_ssl=NO", "require_ssl_reuse=NO", "ssl_ciphers=HIGH",
                $"rsa_cert_file={_dir}/cert.pem", $"rsa_private_key_file={_dir}/key.pem", ""));
            Start("/usr/sbin/vsftpd", Path.Combine(_dir, "vsftpd.conf"));

            //SFTP
            Directory.CreateDirectory("/run/sshd");
            // A new host key is generated in the temp folder on every start.
            Check(Run("ssh-keygen", "-q", "-t", "ed25519", "-N", "", "-f", Path.Combine(_dir, "host_key")), "ssh-keygen");
            File.WriteAllText(Path.Combine(_dir, "sshd_config"), string.Join('\n',
                $"Port {SftpPort}", "ListenAddress 127.0.0.1", $"HostKey {_dir}/host_key", $"PidFile {_dir}/sshd.pid",
                "PasswordAuthentication yes", "KbdInteractiveAuthentication no", "UsePAM no", "StrictModes no",
                "Subsystem sftp internal-sftp", ""));
            // -D keeps sshd in the foreground and -e sends its log to stderr, which is captured.
            Start("/usr/sbin/sshd", "-D", "-e", "-f", Path.Combine(_dir, "sshd_config"));

            WaitForPort(FtpPort, _processes[0]);
            WaitForPort(SftpPort, _processes[1]);
        }
        catch
        {
            // Dispose tolerates a partial start: it only touches what exists and is non-null.
            Dispose();
            throw;
        }
    }

    /// <summary>
    /// Puts a file in the user's home folder (served by both servers)
    /// </summary>
    public void Put(string name, byte[] content)
    {
        if (_dir == null)
            Start();
        var path = Path.Combine(Home, name);
        // A name may contain subfolders, which are created first.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, content);
        _files.Add(path);
        // The files are written as the current user, so ownership is handed to the account the
        // servers log in as; the exit code is ignored.
        Run("chown", "-R", $"{User}:{User}", Home);
    }

    public void Dispose()
    {
        foreach (var process in _processes.Where(p => !p.HasExited))
        {
            // Kills the whole process tree and waits at most five seconds for each.
            process.Kill(true);
            process.WaitForExit(5000);
        }
        _processes.Clear();
        if (_certificate != null)
        {
            using var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Remove(_certificate);
        }
        // Only files recorded by Put are deleted; the account and its home folder stay.
        _files.ForEach(File.Delete);
        if (_dir != null)
            Directory.Delete(_dir, true);
        _dir = null;
    }

    private static X509Certificate2 CreateCertificate()
    {
        var request = new CertificateRequest("CN=127.0.0.1", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var san = new SubjectAlternativeNameBuilder();
        san.AddIpAddress(IPAddress.Loopback);
        request.CertificateExtensions.Add(san.Build());
        // The loopback address in the subject alternative name lets host checks against that
        // address match, and the CA flag lets the certificate act as a root; validity starts a day
        // back.
        request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));

        return request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(7));
    }

    private void Start(string fileName, params string[] args)
    {
        // Fails with a clear message when a daemon binary is absent instead of a start error.
        if (!File.Exists(fileName))
            throw new InvalidOperationException($"{fileName} is missing: install Debian's vsftpd and openssh-server (see .ci/run).");
        var info = new ProcessStartInfo(fileName) { RedirectStandardError = true, RedirectStandardOutput = true };
        args.ToList().ForEach(info.ArgumentList.Add);
        var process = Process.Start(info);
        process.ErrorDataReceived += (_, e) => { lock (_output) _output.AppendLine(e.Data); };
        process.OutputDataReceived += (_, e) => { lock (_output) _output.AppendLine(e.Data); };
        process.BeginErrorReadLine();
        process.BeginOutputReadLine();
        _processes.Add(process);
    }

    /// <summary>
    /// Polls up to 100 times at 100 ms; a process that exits early throws at once with its exit
    /// code and captured output.
    /// </summary>
    private void WaitForPort(int port, Process process)
    {
        for (var i = 0; i < 100 && !Listens(port); i++)
        {
            if (process.HasExited)
                throw new InvalidOperationException($"{process.StartInfo.FileName} exited ({process.ExitCode}): {_output}");
            Thread.Sleep(100);
        }
        if (!Listens(port))
            throw new InvalidOperationException($"{process.StartInfo.FileName} does not listen on 127.0.0.1:{port}: {_output}");
    }

    private static bool Listens(int port)
    {
        try
        {
            using var client = new TcpClient();
            // A completed connection means something listens; a refused one raises SocketException
            // and gives false.
            client.Connect(IPAddress.Loopback, port);
            return true;
        }
        catch (SocketException)
        {
            return false;
        }
    }

    /// <summary>
    /// Waits for the command to end with no time limit and returns its exit code.
    /// </summary>
    private static int Run(string fileName, params string[] args)
    {
        var info = new ProcessStartInfo(fileName) { RedirectStandardError = true, RedirectStandardOutput = true };
        args.ToList().ForEach(info.ArgumentList.Add);
        using var process = Process.Start(info);
        process.WaitForExit();
        return process.ExitCode;
    }

    private static void Check(int exitCode, string command)
    {
        if (exitCode != 0)
            throw new InvalidOperationException($"'{command}' failed ({exitCode}); the FTP/SFTP tests need root.");
    }
}
