# Writes the Excel 97-2003 workbooks of the PLC address tests (Debian's python3-xlwt):
#     python3 make_plc_workbooks.py
import xlwt

book = xlwt.Workbook()
outputs = book.add_sheet("Outputs")
for r, row in enumerate([("Q0.0", "Pump motor", "PLANT", "CAB1", "K1")]):
    for c, value in enumerate(row):
        outputs.write(r, c, value)
inputs = book.add_sheet("Inputs")
for r, row in enumerate([("I0.0", "Start button", "PLANT", "CAB1", "S1"),
                         ("I0.1", "Stop button", "PLANT", "CAB1", "S2"),
                         (),
                         ("PLANT", "Spare", "PLANT", "CAB1", ""),
                         (100, "Tank level", "PLANT", "TANK", "B1")]):
    for c, value in enumerate(row):
        inputs.write(r, c, value)
book.save("PlcAddresses.xls")

book = xlwt.Workbook()
book.add_sheet("Blank")
book.add_sheet("Data").write(0, 0, "I1.0")
book.save("PlcEmptySheet.xls")
