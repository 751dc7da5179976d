/*
 * Builds the daily cash-flow detail report by passing a fixed list of thirteen SQL queries, one or
 * two for each source of future payments and receipts, to CashFlowDetailReader.Read. The filter's
 * date range and DailyCashFlowRules.DetailFields go along with the queries. Each query selects one
 * company's rows whose due or record date falls between @TARIHBAS and @TARIHBIT, both ends
 * included, and shapes them into the same sixteen columns. The connection, transaction, timeout,
 * company, access and cancellation token pass through unchanged, and no SQL runs here.
 */
using Microsoft.Data.SqlClient;
using Quantum.Platform.Application;
using Quantum.Platform.Contracts;

namespace Quantum.Platform.Server;

/// <summary>
/// Every query returns sixteen columns in one order: type label, due date, counterparty or source
/// name, month label, year, payment, receipt, bank, account name, project code, project name,
/// foreign-currency payment, foreign-currency receipt, currency code, description and account code.
/// The query on DigerOdemeVeAlacaklar names its columns differently (Tarih, Alacak, blank strings),
/// so it can match the others only by position. A column added or moved in one query must be added
/// or moved in all of them. The month label is a two-digit month plus its Turkish name, so a March
/// due date gives '03-Mart' and the labels sort in calendar order as text.
/// </summary>
internal static class DailyCashFlowDetailReader
{
    /// <summary>
    /// Outgoing items fill Odeme and incoming ones fill Tahsilat, and the other column is zero.
    /// Customer cheques split on Durumu: 0, 2 and 3 count as receipts from VerenCariId, and 1
    /// counts as a payment to VerilenCariId, so each cheque lands in exactly one query. Loan,
    /// letter-of-credit and guarantee amounts with DovizTuru above 1 are multiplied by the newest
    /// AlisKuru. For example, 1,000 left on an installment at a latest rate of 30 gives Odeme
    /// 30,000 and DovizliOdeme 1,000. Only unpaid remainders and open DBS records (Kapandi 0 or
    /// null) are read, and planning rows with a null DovizTuru or one of 1 or less show as TRY.
    /// </summary>
    internal static Task<ReportResult> Read(SqlConnection c, SqlTransaction tx, int timeout, string company, DailyCashFlowFilter f, CustomerAccess access, CancellationToken ct)
        => CashFlowDetailReader.Read(c, tx, timeout, company, new CashFlowDetailRequest(
            f.From, f.To,
            new[]
            {
                // 0 Borç Çekleri
                "SELECT [Tip]='Borç Çekleri',[Vade]=Vade,[Borc]=BorcluAdi, [Ay]=(Select CASE DATEPART(month, Vade) WHEN 1 THEN '01-Ocak' WHEN 2 THEN '02-Subat' WHEN 3 THEN '03-Mart'"+
                  "WHEN 4 THEN '04-Nisan' WHEN 5 THEN '05-Mayis' WHEN 6 THEN '06-Haziran' WHEN 7 THEN '07-Temmuz' WHEN 8 THEN '08-Agustos' WHEN 9 THEN '09-Eylül' WHEN 10 THEN'10-Ekim'"+
                  "WHEN 11 THEN'11-Kasim'WHEN 12 THEN '12-Aralik'                 ELSE DATENAME(month,Vade)  End ),              [Yil]= DATEPART(year, Vade), [Odeme]=Tutar,Tahsilat=0 ,[Banka]=Banka ,[CariHesap] =(SELECT Adi FROM Cariler  WHERE CariId=Cekler.VerilenCariId)," +
                  " [ProjeKodu]=(SELECT Kodu FROM ProjeKodlari  WHERE Id=Cekler.ProjeId),[ProjeAciklamasi]=(SELECT Adi FROM ProjeKodlari  WHERE Id=Cekler.ProjeId), [DovizliOdeme]=DovizTutari,[DovizliTahsilat]=0,"+
                  "[DovizTuruYazi]=(Select MerkezBankasıKodu from  Dovizturleri where Dovizturleri.DovizTuru=Cekler.DovizTuru ) ,[Aciklama]=Aciklama ,[CariHesapKodu]=(SELECT Kodu FROM Cariler WHERE CariId=Cekler.VerilenCariId) "+
                  " FROM  Cekler where Tur=2 and Durumu in(0,1,2,3) and  Vade>=@TARIHBAS  AND  Vade<=@TARIHBIT  And SirketKodu=@company",
                // 1 Müşteri Çekleri
                "SELECT [Tip]='Müşteri Çekleri',[Vade]=Vade,[Borc]=BorcluAdi, [Ay]=(Select CASE DATEPART(month, Vade) WHEN 1 THEN '01-Ocak' WHEN 2 THEN '02-Subat' WHEN 3 THEN '03-Mart'"+
                  "WHEN 4 THEN '04-Nisan' WHEN 5 THEN '05-Mayis' WHEN 6 THEN '06-Haziran' WHEN 7 THEN '07-Temmuz' WHEN 8 THEN '08-Agustos' WHEN 9 THEN '09-Eylül' WHEN 10 THEN'10-Ekim'"+
                  "WHEN 11 THEN'11-Kasim'WHEN 12 THEN '12-Aralik'                 ELSE DATENAME(month,Vade)  End ),              [Yil]= DATEPART(year, Vade), [Odeme]=0,Tahsilat=Tutar ,[Banka]=Banka ,[CariHesap] =(SELECT Adi FROM Cariler  WHERE CariId=Cekler.VerenCariId)," +
                  " [ProjeKodu]=(SELECT Kodu FROM ProjeKodlari  WHERE Id=Cekler.ProjeId),[ProjeAciklamasi]=(SELECT Adi FROM ProjeKodlari  WHERE Id=Cekler.ProjeId), [DovizliOdeme]=0,[DovizliTahsilat]=DovizTutari,"+
                  "[DovizTuruYazi]=(Select MerkezBankasıKodu from  Dovizturleri where Dovizturleri.DovizTuru=Cekler.DovizTuru ) ,[Aciklama]=Aciklama ,[CariHesapKodu]=(SELECT Kodu FROM Cariler WHERE CariId=Cekler.VerenCariId) "+
                  " FROM  Cekler where Tur=1 and Durumu in(0,2,3) and  Vade>=@TARIHBAS  AND  Vade<=@TARIHBIT  And SirketKodu=@company",
                // 2 Satıcıya Ciro Edilen Müşteri Çekleri
                "SELECT [Tip]='Satıcıya Ciro Edilen Müşteri Çekleri',[Vade]=Vade,[Borc]=BorcluAdi,  [Ay]=(Select CASE DATEPART(month, Vade) WHEN 1 THEN '01-Ocak' WHEN 2 THEN '02-Subat' WHEN 3 THEN '03-Mart'"+
                  "WHEN 4 THEN '04-Nisan' WHEN 5 THEN '05-Mayis' WHEN 6 THEN '06-Haziran' WHEN 7 THEN '07-Temmuz' WHEN 8 THEN '08-Agustos' WHEN 9 THEN '09-Eylül' WHEN 10 THEN'10-Ekim'"+
                  "WHEN 11 THEN'11-Kasim'WHEN 12 THEN '12-Aralik'                 ELSE DATENAME(month,Vade)  End ),              [Yil]= DATEPART(year, Vade), [Odeme]=Tutar,Tahsilat=0 ,[Banka]=Banka ,[CariHesap] =(SELECT Adi FROM Cariler  WHERE CariId=Cekler.VerilenCariId)," +
                  " [ProjeKodu]=(SELECT Kodu FROM ProjeKodlari  WHERE Id=Cekler.ProjeId),[ProjeAciklamasi]=(SELECT Adi FROM ProjeKodlari  WHERE Id=Cekler.ProjeId), [DovizliOdeme]=DovizTutari,[DovizliTahsilat]=0,"+
                  "[DovizTuruYazi]=(Select MerkezBankasıKodu from  Dovizturleri where Dovizturleri.DovizTuru=Cekler.DovizTuru ) ,[Aciklama]=Aciklama ,[CariHesapKodu]=(SELECT Kodu FROM Cariler WHERE CariId=Cekler.VerilenCariId) "+
                  " FROM  Cekler where Tur=1 and Durumu in(1) and  Vade>=@TARIHBAS  AND  Vade<=@TARIHBIT And SirketKodu=@company",
                // 3 Borç Senetleri
                "SELECT [Tip]='Borç Senetleri',[Vade]=Vade,[Borc]=BorcluAdi,  [Ay]=(Select CASE DATEPART(month, Vade) WHEN 1 THEN '01-Ocak' WHEN 2 THEN '02-Subat' WHEN 3 THEN '03-Mart'"+
                  "WHEN 4 THEN '04-Nisan' WHEN 5 THEN '05-Mayis' WHEN 6 THEN '06-Haziran' WHEN 7 THEN '07-Temmuz' WHEN 8 THEN '08-Agustos' WHEN 9 THEN '09-Eylül' WHEN 10 THEN'10-Ekim'"+
                  "WHEN 11 THEN'11-Kasim'WHEN 12 THEN '12-Aralik'                 ELSE DATENAME(month,Vade)  End ),              [Yil]= DATEPART(year, Vade), [Odeme]=Tutar,Tahsilat=0 ,[Banka]=OdemeYeri ,[CariHesap] =(SELECT Adi FROM Cariler  WHERE CariId=Senetler.VerilenCariId)," +
                  " [ProjeKodu]=(SELECT Kodu FROM ProjeKodlari  WHERE Id=Senetler.ProjeId),[ProjeAciklamasi]=(SELECT Adi FROM ProjeKodlari  WHERE Id=Senetler.ProjeId), [DovizliOdeme]=DovizTutari,[DovizliTahsilat]=0,"+
                  "[DovizTuruYazi]=(Select MerkezBankasıKodu from  Dovizturleri where Dovizturleri.DovizTuru=Senetler.DovizTuru ) ,[Aciklama]=Aciklama ,[CariHesapKodu]=(SELECT Kodu FROM Cariler WHERE CariId=Senetler.VerilenCariId) "+
                  " FROM  Senetler where Tur=2 and Durumu in(0,1,2,3) and  Vade>=@TARIHBAS  AND  Vade<=@TARIHBIT And SirketKodu=@company",
                // 4 Müşteri Senetleri
                "SELECT [Tip]='Müşteri Senetleri',[Vade]=Vade,[Borc]=BorcluAdi,  [Ay]=(Select CASE DATEPART(month, Vade) WHEN 1 THEN '01-Ocak' WHEN 2 THEN '02-Subat' WHEN 3 THEN '03-Mart'"+
                  "WHEN 4 THEN '04-Nisan' WHEN 5 THEN '05-Mayis' WHEN 6 THEN '06-Haziran' WHEN 7 THEN '07-Temmuz' WHEN 8 THEN '08-Agustos' WHEN 9 THEN '09-Eylül' WHEN 10 THEN'10-Ekim'"+
                  "WHEN 11 THEN'11-Kasim'WHEN 12 THEN '12-Aralik'                 ELSE DATENAME(month,Vade)  End ),              [Yil]= DATEPART(year, Vade), [Odeme]=0,Tahsilat=Tutar ,[Banka]=OdemeYeri ,[CariHesap] =(SELECT Adi FROM Cariler  WHERE CariId=Senetler.VerenCariId)," +
                  " [ProjeKodu]=(SELECT Kodu FROM ProjeKodlari  WHERE Id=Senetler.ProjeId),[ProjeAciklamasi]=(SELECT Adi FROM ProjeKodlari  WHERE Id=Senetler.ProjeId), [DovizliOdeme]=0,[DovizliTahsilat]=DovizTutari,"+
                  "[DovizTuruYazi]=(Select MerkezBankasıKodu from  Dovizturleri where Dovizturleri.DovizTuru=Senetler.DovizTuru ) ,[Aciklama]=Aciklama ,[CariHesapKodu]=(SELECT Kodu FROM Cariler WHERE CariId=Senetler.VerenCariId) "+
                  " FROM  Senetler where Tur=1 and Durumu in(0,2,3) and  Vade>=@TARIHBAS  AND  Vade<=@TARIHBIT  And SirketKodu=@company",
                // 5 Hesaba Geçecek Posları
                "SELECT [Tip]='Hesaba Geçecek Posları',[Vade]=Vade,[Borc]=(select Adi from VisaPoslar where PosId =CariHareketleri.PosId),  [Ay]=(Select CASE DATEPART(month, Vade) WHEN 1 THEN '01-Ocak' WHEN 2 THEN '02-Subat' WHEN 3 THEN '03-Mart'"+
                  "WHEN 4 THEN '04-Nisan' WHEN 5 THEN '05-Mayis' WHEN 6 THEN '06-Haziran' WHEN 7 THEN '07-Temmuz' WHEN 8 THEN '08-Agustos' WHEN 9 THEN '09-Eylül' WHEN 10 THEN'10-Ekim'"+
                  "WHEN 11 THEN'11-Kasim'WHEN 12 THEN '12-Aralik'                 ELSE DATENAME(month,Vade)  End ),              [Yil]= DATEPART(year, Vade), [Odeme]=0,Tahsilat=Tutar ,[Banka]=(select Adi from VisaPoslar where PosId =CariHareketleri.PosId) ,[CariHesap] =(SELECT Adi FROM Cariler  WHERE CariId=CariHareketleri.CariId)," +
                  " [ProjeKodu]=(SELECT Kodu FROM ProjeKodlari  WHERE Id=CariHareketleri.ProjeId),[ProjeAciklamasi]=(SELECT Adi FROM ProjeKodlari  WHERE Id=CariHareketleri.ProjeId), [DovizliOdeme]=0,[DovizliTahsilat]=case when DovizTuru=0 then Tutar Else DovizTutar end,"+
                  "[DovizTuruYazi]=case when DovizTuru=0 then 'TRY' else (Select MerkezBankasıKodu from  Dovizturleri where Dovizturleri.DovizTuru=CariHareketleri.DovizTuru ) end ,[Aciklama]=Aciklama ,[CariHesapKodu]=(SELECT Kodu FROM Cariler WHERE CariId=CariHareketleri.CariId) "+
                  " FROM  CariHareketleri where Turu=2  AND HareketBelgeId in (select HareketBelgeId from BankaHareketleri where VisaPosId>0 and VisaPosCozuldu<>1) and  Vade>=@TARIHBAS  AND  Vade<=@TARIHBIT   And SirketKodu=@company",
                // 6 Diğer Ödeme ve Alacaklar
                "SELECT [Tip]=Grup ,Tarih,Aciklama,  [Ay]=(Select CASE DATEPART(month, Tarih) WHEN 1 THEN '01-Ocak' WHEN 2 THEN '02-Subat' WHEN 3 THEN '03-Mart'"+
                  "WHEN 4 THEN '04-Nisan' WHEN 5 THEN '05-Mayis' WHEN 6 THEN '06-Haziran' WHEN 7 THEN '07-Temmuz' WHEN 8 THEN '08-Agustos' WHEN 9 THEN '09-Eylül' WHEN 10 THEN'10-Ekim'"+
                  "WHEN 11 THEN'11-Kasim'WHEN 12 THEN '12-Aralik'                 ELSE DATENAME(month,Tarih)  End ),              [Yil]= DATEPART(year, Tarih), Odeme,Alacak,'','','','',Odeme,Alacak,'TRY' ,[Aciklama]=Aciklama ,[CariHesapKodu]=''"+
                  "  FROM  DigerOdemeVeAlacaklar   where Tarih>=@TARIHBAS  AND  Tarih<=@TARIHBIT   And SirketKodu=@company",
                // 7 Ödenecek Kredi Taksitleri
                "SELECT [Tip]='Ödenecek Kredi Taksitleri',[Vade]=Vade,[Borc]=(select Aciklama from Kredi where Id =KrediOdemePlani.KrediId),  [Ay]=(Select CASE DATEPART(month, Vade) WHEN 1 THEN '01-Ocak' WHEN 2 THEN '02-Subat' WHEN 3 THEN '03-Mart'"+
                  "WHEN 4 THEN '04-Nisan' WHEN 5 THEN '05-Mayis' WHEN 6 THEN '06-Haziran' WHEN 7 THEN '07-Temmuz' WHEN 8 THEN '08-Agustos' WHEN 9 THEN '09-Eylül' WHEN 10 THEN'10-Ekim'"+
                  "WHEN 11 THEN'11-Kasim'WHEN 12 THEN '12-Aralik'                 ELSE DATENAME(month,Vade)  End ),              [Yil]= DATEPART(year, Vade), [Odeme]=(TaksitTutari-OdenenTutar) *(select case when Kredi.DovizTuru>1 then (select top 1 AlisKuru from DovizKurlari where DovizKurlari.DovizTuru =Kredi.DovizTuru order by Tarih DEsc ) else 1 end  from Kredi where Id =KrediOdemePlani.KrediId),  Tahsilat=0 ,[Banka]=(select No +''+ Aciklama from Kredi where Id =KrediOdemePlani.KrediId) ,[CariHesap] ='', [ProjeKodu]='',[ProjeAciklamasi]='', [DovizliOdeme]=(TaksitTutari-OdenenTutar),[DovizliTahsilat]=0,[DovizTuruYazi]= (select Top 1 MerkezBankasıKodu from  Dovizturleri  where DovizTuru =(select Kredi.DovizTuru from Kredi where Id =KrediOdemePlani.KrediId)) ,[Aciklama]=Aciklama ,[CariHesapKodu]=''"+
                  "  FROM  KrediOdemePlani where OdenenTutar<TaksitTutari and  Vade>=@TARIHBAS  AND  Vade<=@TARIHBIT  And SirketKodu=@company",
                // 8 Akreditif Ödeme Planı
                "SELECT [Tip]='Akreditif Ödeme Planı',[Vade]=AkreditifOdemePlani.Vade,[Borc]=(select Aciklama from Akreditifler where Id =AkreditifOdemePlani.AkreditifId),  [Ay]=(Select CASE DATEPART(month, AkreditifOdemePlani.Vade) WHEN 1 THEN '01-Ocak' WHEN 2 THEN '02-Subat' WHEN 3 THEN '03-Mart'"+
                  "WHEN 4 THEN '04-Nisan' WHEN 5 THEN '05-Mayis' WHEN 6 THEN '06-Haziran' WHEN 7 THEN '07-Temmuz' WHEN 8 THEN '08-Agustos' WHEN 9 THEN '09-Eylül' WHEN 10 THEN'10-Ekim'"+
                  "WHEN 11 THEN'11-Kasim'WHEN 12 THEN '12-Aralik'                 ELSE DATENAME(month,AkreditifOdemePlani.Vade)  End ),              [Yil]= DATEPART(year, AkreditifOdemePlani.Vade), [Odeme]=(ISNULL(AkreditifOdemePlani.TaksitTutari,0)-ISNULL(AkreditifOdemePlani.OdenenTutar,0)) *(select case when ISNULL(AkreditifOdemePlani.DovizTuru,Akreditifler.DovizTuru)>1 then (select top 1 AlisKuru from DovizKurlari where DovizKurlari.DovizTuru =ISNULL(AkreditifOdemePlani.DovizTuru,Akreditifler.DovizTuru) order by Tarih desc ) else 1 end),  Tahsilat=0 ,[Banka]=Akreditifler.No ,[CariHesap] ='', [ProjeKodu]='',[ProjeAciklamasi]='', [DovizliOdeme]=(ISNULL(AkreditifOdemePlani.TaksitTutari,0)-ISNULL(AkreditifOdemePlani.OdenenTutar,0)),[DovizliTahsilat]=0,[DovizTuruYazi]= (select Top 1 MerkezBankasıKodu from  Dovizturleri  where DovizTuru =ISNULL(AkreditifOdemePlani.DovizTuru,Akreditifler.DovizTuru)) ,[Aciklama]=AkreditifOdemePlani.Aciklama ,[CariHesapKodu]=ISNULL((SELECT Kodu FROM Cariler WHERE CariId=Akreditifler.CariId),'')"+
                  "  FROM AkreditifOdemePlani INNER JOIN Akreditifler ON Akreditifler.Id=AkreditifOdemePlani.AkreditifId"+
                  "  WHERE ISNULL(AkreditifOdemePlani.OdenenTutar,0)<ISNULL(AkreditifOdemePlani.TaksitTutari,0)"+
                  "  AND AkreditifOdemePlani.Vade>=@TARIHBAS AND AkreditifOdemePlani.Vade<=@TARIHBIT"+
                  "  AND AkreditifOdemePlani.SirketKodu=@company"+
                  "  AND Akreditifler.SirketKodu=@company AND Akreditifler.Durumu in (1,2)",
                // 9 Teminat Mektubu Komisyon
                "SELECT [Tip]='Teminat Mektubu Komisyon',[Vade]=Tarih,[Borc]=(select Aciklama from Teminatlar where Id =TeminatKomisyonlari.TeminatId),  [Ay]=(Select CASE DATEPART(month, Tarih) WHEN 1 THEN '01-Ocak' WHEN 2 THEN '02-Subat' WHEN 3 THEN '03-Mart'"+
                  "WHEN 4 THEN '04-Nisan' WHEN 5 THEN '05-Mayis' WHEN 6 THEN '06-Haziran' WHEN 7 THEN '07-Temmuz' WHEN 8 THEN '08-Agustos' WHEN 9 THEN '09-Eylül' WHEN 10 THEN'10-Ekim'"+
                  "WHEN 11 THEN'11-Kasim'WHEN 12 THEN '12-Aralik'                 ELSE DATENAME(month,Tarih)  End ),              [Yil]= DATEPART(year, Tarih), [Odeme]=(Tutar) *(select case when Teminatlar.DovizTuru>1 then (select top 1 AlisKuru from DovizKurlari where DovizKurlari.DovizTuru =Teminatlar.DovizTuru order by Tarih DEsc ) else 1 end  from Teminatlar where Id =TeminatKomisyonlari.TeminatId),  Tahsilat=0 ,[Banka]=(select No  from Teminatlar where Id =TeminatKomisyonlari.TeminatId) ,[CariHesap] ='', [ProjeKodu]='',[ProjeAciklamasi]='', [DovizliOdeme]=(Tutar),[DovizliTahsilat]=0,[DovizTuruYazi]= (select Top 1 MerkezBankasıKodu from  Dovizturleri  where DovizTuru =(select Teminatlar.DovizTuru from Teminatlar where Id =TeminatKomisyonlari.TeminatId)) ,[Aciklama]=Aciklama ,[CariHesapKodu]=ISNULL((SELECT Kodu FROM Cariler WHERE CariId=ISNULL((SELECT ISNULL(VerilenCariId,VerenCariId) FROM Teminatlar WHERE Id=TeminatKomisyonlari.TeminatId),0)),'')"+
                  "  FROM  TeminatKomisyonlari where  TeminatKomisyonlari.TeminatId in (select Teminatlar.Id from Teminatlar where Tur=2 ) and FaturaGeldi=0 and  Tarih>=@TARIHBAS  AND  Tarih<=@TARIHBIT  And SirketKodu=@company",
                // 10 Dbs Ödemesi / Tahsilatı
                "SELECT [Tip]='Dbs Ödemesi',[Vade]=VadeTarihi,[Borc]=(select No from BankaDbsTanimlari where Id =BankaDbsKayitlari.TanimId),  [Ay]=(Select CASE DATEPART(month, VadeTarihi) WHEN 1 THEN '01-Ocak' WHEN 2 THEN '02-Subat' WHEN 3 THEN '03-Mart'"+
                  "WHEN 4 THEN '04-Nisan' WHEN 5 THEN '05-Mayis' WHEN 6 THEN '06-Haziran' WHEN 7 THEN '07-Temmuz' WHEN 8 THEN '08-Agustos' WHEN 9 THEN '09-Eylül' WHEN 10 THEN'10-Ekim'"+
                  "WHEN 11 THEN'11-Kasim'WHEN 12 THEN '12-Aralik'                 ELSE DATENAME(month,VadeTarihi)  End ),              [Yil]= DATEPART(year, VadeTarihi), [Odeme]=(DovizTutar) ,  Tahsilat=0 ,[Banka]=(select No from BankaDbsTanimlari where BankaDbsTanimlari.Id=BankaDbsKayitlari.TanimId) ,[CariHesap] ='', [ProjeKodu]='',[ProjeAciklamasi]='', [DovizliOdeme]=DovizTutar,[DovizliTahsilat]=0,[DovizTuruYazi]= (select Top 1 MerkezBankasıKodu from  Dovizturleri  where DovizTuru =BankaDbsKayitlari.DovizTuru) ,[Aciklama]=(select Aciklama from BankaDbsTanimlari where BankaDbsTanimlari.Id=BankaDbsKayitlari.TanimId) ,[CariHesapKodu]=ISNULL((SELECT Kodu FROM Cariler WHERE CariId=BankaDbsKayitlari.CariId),'')"+
                  "  FROM  BankaDbsKayitlari where  Turu=2 and (Kapandi=0 or Kapandi is null ) and  VadeTarihi>=@TARIHBAS  AND  VadeTarihi<=@TARIHBIT  And SirketKodu=@company",
                "SELECT [Tip]='Dbs Tahsilatı',[Vade]=VadeTarihi,[Borc]=(select No from BankaDbsTanimlari where Id =BankaDbsKayitlari.TanimId),  [Ay]=(Select CASE DATEPART(month, VadeTarihi) WHEN 1 THEN '01-Ocak' WHEN 2 THEN '02-Subat' WHEN 3 THEN '03-Mart'"+
                  "WHEN 4 THEN '04-Nisan' WHEN 5 THEN '05-Mayis' WHEN 6 THEN '06-Haziran' WHEN 7 THEN '07-Temmuz' WHEN 8 THEN '08-Agustos' WHEN 9 THEN '09-Eylül' WHEN 10 THEN'10-Ekim'"+
                  "WHEN 11 THEN'11-Kasim'WHEN 12 THEN '12-Aralik'                 ELSE DATENAME(month,VadeTarihi)  End ),              [Yil]= DATEPART(year, VadeTarihi), [Odeme]=0 ,  Tahsilat=(DovizTutar) ,[Banka]=(select No from BankaDbsTanimlari where BankaDbsTanimlari.Id=BankaDbsKayitlari.TanimId) ,[CariHesap] ='', [ProjeKodu]='',[ProjeAciklamasi]='', [DovizliOdeme]=0,[DovizliTahsilat]=DovizTutar,[DovizTuruYazi]= (select Top 1 MerkezBankasıKodu from  Dovizturleri  where DovizTuru =BankaDbsKayitlari.DovizTuru) ,[Aciklama]=(select Aciklama from BankaDbsTanimlari where BankaDbsTanimlari.Id=BankaDbsKayitlari.TanimId) ,[CariHesapKodu]=ISNULL((SELECT Kodu FROM Cariler WHERE CariId=BankaDbsKayitlari.CariId),'')"+
                  "  FROM  BankaDbsKayitlari where  Turu=1 and (Kapandi=0 or Kapandi is null ) and  VadeTarihi>=@TARIHBAS  AND  VadeTarihi<=@TARIHBIT  And SirketKodu=@company",
                // 11 Ödeme Planlama Kayıtları (PlanliOdemeFisi + PlanliOdemeDetayi)
                "SELECT [Tip]='Ödeme Planlama Kayıtları',[Vade]=det.Vade,[Borc]=ISNULL(fis.Aciklama,''), [Ay]=(Select CASE DATEPART(month, det.Vade) WHEN 1 THEN '01-Ocak' WHEN 2 THEN '02-Subat' WHEN 3 THEN '03-Mart'"+
                  "WHEN 4 THEN '04-Nisan' WHEN 5 THEN '05-Mayis' WHEN 6 THEN '06-Haziran' WHEN 7 THEN '07-Temmuz' WHEN 8 THEN '08-Agustos' WHEN 9 THEN '09-Eylül' WHEN 10 THEN'10-Ekim'"+
                  "WHEN 11 THEN'11-Kasim'WHEN 12 THEN '12-Aralik' ELSE DATENAME(month,det.Vade) End), [Yil]=DATEPART(year,det.Vade), [Odeme]=ISNULL(det.Tutar,0),[Tahsilat]=0,[Banka]='',[CariHesap]=ISNULL((SELECT Adi FROM Cariler WHERE CariId=fis.CariId),''), [ProjeKodu]='',[ProjeAciklamasi]='', [DovizliOdeme]=CASE WHEN ISNULL(det.DovizTuru,1)<=1 THEN ISNULL(det.Tutar,0) ELSE ISNULL(det.DovizTutar,0) END, [DovizliTahsilat]=0, [DovizTuruYazi]=CASE WHEN ISNULL(det.DovizTuru,1)<=1 THEN 'TRY' ELSE ISNULL((SELECT TOP 1 MerkezBankasıKodu FROM Dovizturleri WHERE DovizTuru=det.DovizTuru),'') END, [Aciklama]=det.Aciklama, [CariHesapKodu]=ISNULL((SELECT Kodu FROM Cariler WHERE CariId=fis.CariId),'')"+
                  " FROM PlanliOdemeDetayi det"+
                  " INNER JOIN PlanliOdemeFisi fis ON fis.Id=det.PlanliOdemeFisId"+
                  " WHERE det.Vade>=@TARIHBAS AND det.Vade<=@TARIHBIT AND fis.SirketKodu=@company"
            },
            DailyCashFlowRules.DetailFields, true, true, true, f), access, ct);
}
