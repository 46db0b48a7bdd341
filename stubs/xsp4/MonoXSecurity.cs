// A fix of the host program xsp4 for Mono 6.8: stands in for Mono.Security in a patched xsp4.exe.
// It forwards the X509 types xsp4 uses to the real Mono.Security and defines the
// Mono.Security.Protocol.Tls types that Mono 6.x removed; the TLS itself is handed on to SslStream.
using System;
using System.IO;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]
[assembly: TypeForwardedTo(typeof(Mono.Security.Authenticode.PrivateKey))]
[assembly: TypeForwardedTo(typeof(Mono.Security.X509.PKCS12))]
[assembly: TypeForwardedTo(typeof(Mono.Security.X509.X509CertificateCollection))]
[assembly: TypeForwardedTo(typeof(Mono.Security.X509.X509Certificate))]
[assembly: TypeForwardedTo(typeof(Mono.Security.X509.X509Extension))]
[assembly: TypeForwardedTo(typeof(Mono.Security.X509.X509ExtensionCollection))]
[assembly: TypeForwardedTo(typeof(Mono.Security.X509.Extensions.ExtendedKeyUsageExtension))]
[assembly: TypeForwardedTo(typeof(Mono.Security.X509.Extensions.KeyUsageExtension))]
[assembly: TypeForwardedTo(typeof(Mono.Security.X509.Extensions.KeyUsages))]
[assembly: TypeForwardedTo(typeof(Mono.Security.X509.Extensions.NetscapeCertTypeExtension))]
namespace Mono.Security.Protocol.Tls
{
    [Flags] public enum SecurityProtocolType { Default = -1073741824, Ssl2 = 12, Ssl3 = 48, Tls = 192 }
    public delegate AsymmetricAlgorithm PrivateKeySelectionCallback(X509Certificate certificate, string targetHost);
    public delegate bool CertificateValidationCallback(X509Certificate certificate, int[] certificateErrors);
    public abstract class SslStreamBase : Stream
    {
        public int CipherStrength => 0;
        public int KeyExchangeStrength => 0;
    }
    // The server side of one connection: the handshake runs at the first read or write, with the
    // certificate xsp4 loaded and the private key its callback gives.
    public class SslServerStream : SslStreamBase
    {
        readonly Stream inner;
        readonly X509Certificate certificate;
        SslStream ssl;
        public SslServerStream(Stream stream, X509Certificate certificate, bool clientCertificateRequired, bool ownsStream)
        {
            inner = stream;
            this.certificate = certificate;
        }
        public PrivateKeySelectionCallback PrivateKeyCertSelectionDelegate { get; set; }
        public CertificateValidationCallback ClientCertValidationDelegate { get; set; }
        SslStream Ssl
        {
            get
            {
                if (ssl == null)
                {
                    // Mono's X509Certificate2 takes no PrivateKey: certificate and key go in together
                    // through an in-memory PKCS#12 (its password only guards that copy). The key goes in
                    // with its parts at their minimal lengths: the key pads them to full lengths, which
                    // the PKCS#12 keeps as leading zero bytes, and the certificate then drops such a key.
                    var pfx = new Mono.Security.X509.PKCS12();
                    pfx.Password = "xsp4";
                    pfx.AddCertificate(new Mono.Security.X509.X509Certificate(certificate.GetRawCertData()));
                    pfx.AddPkcs8ShroudedKeyBag(new MinimalRsa((RSA)PrivateKeyCertSelectionDelegate(certificate, null)));
                    var withKey = new X509Certificate2(pfx.GetBytes(), "xsp4");
                    ssl = new SslStream(inner, false);
                    ssl.AuthenticateAsServer(withKey, false, SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, false);
                }
                return ssl;
            }
        }
        public override bool CanRead => true; public override bool CanSeek => false; public override bool CanWrite => true;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override void Flush() => Ssl.Flush();
        public override int Read(byte[] b, int o, int c) => Ssl.Read(b, o, c);
        public override IAsyncResult BeginRead(byte[] b, int o, int c, AsyncCallback cb, object st) => Ssl.BeginRead(b, o, c, cb, st);
        public override int EndRead(IAsyncResult r) => Ssl.EndRead(r);
        public override long Seek(long o, SeekOrigin s) => throw new NotSupportedException();
        public override void SetLength(long v) => throw new NotSupportedException();
        public override void Write(byte[] b, int o, int c) => Ssl.Write(b, o, c);
        // The key as it gives its parameters, with each part's leading zero bytes left out.
        class MinimalRsa : RSA
        {
            readonly RSA key;
            public MinimalRsa(RSA key) { this.key = key; KeySizeValue = key.KeySize; }
            static byte[] Trim(byte[] b) { int i = 0; while (i < b.Length - 1 && b[i] == 0) i++; return i == 0 ? b : new ArraySegment<byte>(b, i, b.Length - i).ToArray(); }
            public override RSAParameters ExportParameters(bool includePrivateParameters)
            {
                var p = key.ExportParameters(includePrivateParameters);
                p.D = Trim(p.D); p.P = Trim(p.P); p.Q = Trim(p.Q); p.DP = Trim(p.DP); p.DQ = Trim(p.DQ); p.InverseQ = Trim(p.InverseQ);
                return p;
            }
            public override void ImportParameters(RSAParameters parameters) => throw new NotSupportedException();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (ssl != null)
                    ssl.Dispose();
                inner.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
