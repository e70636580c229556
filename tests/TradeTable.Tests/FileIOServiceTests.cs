/*
 * Round-trips the program's lists through FileIOService's AES-encrypted save and load methods,
 * pairing sync and async variants across calls, and checks the plain-text records. Each test gets
 * its own random FileSuffix, keeping its files apart from other tests, and its own Aes for key and
 * IV. Loading with another key returns an empty list rather than throwing. The data-set record is
 * kept per suffix, while the visitors record is shared.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using TradeTable.Models;
using TradeTable.Services;
using Xunit;

namespace TradeTable.Tests
{
    public class FileIOServiceTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a fresh suffix and a fresh
        /// Aes key and IV.
        /// </summary>
        private readonly FileIOService service = new FileIOService { FileSuffix = Guid.NewGuid().ToString("N") };
        private readonly Aes aes = Aes.Create();

        [Fact]
        public async Task EncryptedListsLoadBackWithTheSameKey()
        {
            // The key and IV are read once and reused for every save and its matching load.
            byte[] key = aes.Key, iv = aes.IV;
            var line = new LineSettingsBF { LineId = 2, EntryPrice = 9.5m, LinePathBFList = new() { new LinePathBF { LinePathId = 1, StopLoss = 8 } } };
            await service.SaveDataActiveGroupSettingsBFListEncryptAsync(new BindingList<GroupSettingsBF> { new GroupSettingsBF { GroupId = 3, Symbol1 = "btcusdt", LineSettingsBFList = new() { line } } }, key, iv);
            var groups = await service.LoadDataActiveGroupSettingsBFListEncryptAsync(key, iv);
            Assert.Equal(3, groups.Single().GroupId);
            // Nested lists survive the round trip: the group's single line still holds its path
            // list, down to StopLoss 8.
            Assert.Equal(8m, groups[0].LineSettingsBFList.Single().LinePathBFList.Single().StopLoss);

            // A sync save is read by the async load, and the new save replaces the earlier one, so
            // only group 4 comes back.
            service.SaveDataActiveGroupSettingsBFListEncrypt(new BindingList<GroupSettingsBF> { new GroupSettingsBF { GroupId = 4 } }, key, iv);
            Assert.Equal(4, (await service.LoadDataActiveGroupSettingsBFListEncryptAsync(key, iv)).Single().GroupId);

            service.SaveDataCryptoCoinSpreadListEncrypt(new BindingList<CryptoCoinSpread> { new CryptoCoinSpread { NumId = 1, Symbol1 = "btcusdt", RatioSymbol2 = 2.5m } }, key, iv);
            Assert.Equal(2.5m, (await service.LoadDataCryptoCoinSpreadListEncryptAsync(key, iv)).Single().RatioSymbol2);
            await service.SaveDataCryptoCoinSpreadListEncryptAsync(new BindingList<CryptoCoinSpread> { new CryptoCoinSpread { NumId = 2 } }, key, iv);
            // The direction is reversed here: an async save is read back by the sync load, and
            // again only the latest list is present.
            Assert.Equal(2, service.LoadDataCryptoCoinSpreadListEncrypt(key, iv).Single().NumId);

            await service.SaveUnpairedMistakeListEncryptAsync(new BindingList<UnpairedMistake> { new UnpairedMistake { GroupId = 1, OpenOrderStatus1 = "FILLED" } }, key, iv);
            Assert.Equal("FILLED", (await service.LoadUnpairedMistakeListEncryptAsync(key, iv)).Single().OpenOrderStatus1);

            await service.SaveDataErrSinglePositionListEncryptAsync(new BindingList<ErrSinglePosition> { new ErrSinglePosition { LineId = 7, Qty = 0.3m } }, key, iv);
            Assert.Equal(0.3m, (await service.LoadDataErrSinglePositionListEncryptAsync(key, iv)).Single().Qty);

            service.SaveTestDataListEncrypt(new BindingList<TestData> { new TestData { Num = 1, AskPrice = 10.5m, BidPrice = 10.2m } }, key, iv);
            Assert.Equal(10.2m, service.LoadTestDataListEncrypt(key, iv).Single().BidPrice);
        }

        [Fact]
        public async Task AnotherKeyLoadsEmptyLists()
        {
            await service.SaveDataActiveGroupSettingsBFListEncryptAsync(new BindingList<GroupSettingsBF> { new GroupSettingsBF { GroupId = 3 } }, aes.Key, aes.IV);
            await service.SaveUnpairedMistakeListEncryptAsync(new BindingList<UnpairedMistake> { new UnpairedMistake { GroupId = 1 } }, aes.Key, aes.IV);
            using var other = Aes.Create();

            // With another key and IV, each load returns an empty list instead of throwing.
            Assert.Empty(await service.LoadDataActiveGroupSettingsBFListEncryptAsync(other.Key, other.IV));
            Assert.Empty(await service.LoadUnpairedMistakeListEncryptAsync(other.Key, other.IV));
        }

        [Fact]
        public async Task PlainRecordsAreKeptPerSuffixExceptTheSharedOne()
        {
            await service.SaveDataSetBFAsync("{\"BFEPK\":\"k\"}");
            await service.SaveVisitorsAsync("[{\"Name\":\"n\"}]");
            // The second service has its own suffix, so it shares no per-suffix files with the
            // first.
            var other = new FileIOService { FileSuffix = Guid.NewGuid().ToString("N") };

            Assert.Equal("{\"BFEPK\":\"k\"}", await service.LoadDataSetBFAsync());
            // A record that was never saved loads as the empty string.
            Assert.Equal(string.Empty, await other.LoadDataSetBFAsync());
            // The visitors record ignores the suffix, so the other service reads what the first
            // one saved.
            Assert.Equal("[{\"Name\":\"n\"}]", await other.LoadVisitorsAsync());
        }
    }
}
