// Stand-in for NetOpenX50, Netsis's COM SDK: interop declarations of the members that
// NetsisCreditCardIntegrationManager uses, as an interop assembly declares them. There is no
// implementation: the kernel is a COM object of the Netsis installation, which Mono cannot
// create (Marshal.GetTypeFromCLSID throws PlatformNotSupportedException).
using System;

namespace NetOpenX50
{
    public enum TVTTipi
    {
        vtMSSQL = 0
    }

    public enum TKasaIslem
    {
        tkFaturaKayit = 0
    }

    public enum TDekontTip
    {
        dekCari = 0,
        dekBanka = 1,
        dekMuhasebe = 2
    }

    /// <summary>
    /// Declared here as a plain interface without a CoClass attribute, so new Kernel() does not
    /// compile against this stub. The imported interop assembly pairs Kernel with its COM class and
    /// allows it.
    /// </summary>
    public interface Kernel
    {
        string HashCode { get; set; }
        Sirket yeniSirket(TVTTipi VTTipi, string SirketAdi, string VTKullaniciAdi, string VTSifre, string NetsisKullaniciAdi, string NetsisSifre, int Sube);
        Kasa yeniKasa(Sirket Sirket);
        Dekomas yeniDekomas(Sirket Sirket);
        void FreeNetsisLibrary();
    }

    public interface Sirket
    {
    }

    public interface Kasa
    {
        string Fisno { get; set; }
        string Kod { get; set; }
        DateTime Tarih { get; set; }
        string KsMas_Kod { get; set; }
        string Rapor_Kodu2 { get; set; }
        string Aciklama { get; set; }
        string BankaYevmiyeAciklama { get; set; }
        string Plasiyer_Kodu { get; set; }
        string ReferansKodu { get; set; }
        double Tutar { get; set; }
        int DovizTipi { get; set; }
        double DovizTut { get; set; }
        string Proje_Kodu { get; set; }
        string IO { get; set; }
        string Tip { get; set; }
        string OnayTipi { get; set; }
        string Cari_Muh { get; set; }
        int Yedek9 { get; set; }
        int Sira { get; }
        bool Islem(TKasaIslem Islem);
    }

    public interface Dekomas
    {
        string Seri_No { get; set; }
        bool OtoVadeGunu { get; set; }
        int Dekont_No { get; }
        int YeniNumaraAl(string SeriNo);
        Dekont KalemEkle(TDekontTip Tip);
        void Tamamla();
    }

    public interface Dekont
    {
        int Dekont_No { get; set; }
        string Seri_No { get; set; }
        double Tutar { get; set; }
        string DovTL { get; set; }
        double DOVTUT { get; set; }
        int DOVTIP { get; set; }
        string B_A { get; set; }
        string Kod { get; set; }
        string C_M { get; set; }
        string OnayTipi { get; set; }
        string Proje_Kodu { get; set; }
        string Referans { get; set; }
        DateTime ValorTrh { get; set; }
        DateTime Tarih { get; set; }
        int ValorGun { get; set; }
        string Kdv_Dahil { get; set; }
        string Yedek1 { get; set; }
        string Fisno { get; set; }
        int DEPO_KODU { get; set; }
        string Belge_Tipi { get; set; }
        string Odeme_Turu { get; set; }
        string Aciklama1 { get; set; }
        string Plasiyer { get; set; }
    }
}
